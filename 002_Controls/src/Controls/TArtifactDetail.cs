/*
 * Draws a detail panel for one artifact instance: a filled background, the artifact image, its
 * translated name, its documentation and description blocks, and, for most artifacts, a column of
 * signed agility, damage, luck and wisdom bonuses. A control instance builds the documentation and
 * description interface builders once in its constructor and reuses them on every OnGUI. The
 * public static Draw builds them again on each call, and both paths then go through the private
 * Draw. That method picks one of three layouts: artifacts that can provide a rare bonus, artifacts
 * unique for the player, and all others.
 */
using System;
using System.Globalization;
using Common.Avatar;
using Common.Geom;
using Common.Interface;
using ConcreteInterfaceBuilder;
using TConcreteInterfaceBuilder = ConcreteInterfaceBuilder.TConcreteInterfaceBuilder;
using InGameGUI;
using Loader;
using Message.Ressource;
using Player.Helper;
using UnityEngine;

namespace Controls {
    public class TArtifactDetail : TControl {

        #region This
        /// <summary>
        /// The instance shown; its IdArtifact is resolved through the resource loader to get the
        /// shared artifact definition used for images, names and base bonuses.
        /// </summary>
        public readonly TArtifactInstance ArtifactInstance;
        /// <summary>
        /// Documentation builder returned by GetDoc for this instance's echelon; it may be null,
        /// and the private Draw then skips the documentation block.
        /// </summary>
        private TInterfaceBuilder m_InterfaceBuilder;
        private TInterfaceBuilder m_InterfaceBuilderDescr;
        /// <summary>
        /// Created only when the matching builder is non-null, so it is null exactly when
        /// m_InterfaceBuilder is null.
        /// </summary>
        private TConcreteInterfaceBuilder m_ConcreteInterfaceBuilder;
        private TConcreteInterfaceBuilder m_ConcreteInterfaceBuilderDescr;

        /// <summary>
        /// Resolves the artifact and builds both interface builders once, so OnGUI only draws and
        /// does not rebuild them on each call as the static Draw overload does.
        /// </summary>
        public TArtifactDetail(Rect rect, TArtifactInstance artifactInstance) : base(rect) {
            ArtifactInstance = artifactInstance;
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(ArtifactInstance.IdArtifact);
            // The instance's Echelon is passed in, so the documentation built here depends on the
            // echelon as well as on the artifact.
            m_InterfaceBuilder = artifact.GetDoc(TLoaderSingleton.GetSingleton().RessourceLoader, true, true, artifactInstance.Echelon);
            if (m_InterfaceBuilder != null) {
                m_ConcreteInterfaceBuilder = m_InterfaceBuilder.CreateConcreteInterfaceBuilder<TConcreteInterfaceBuilder>();
            }
            // The description builder does not take the echelon, unlike the documentation builder,
            // and may also be null.
            m_InterfaceBuilderDescr = artifact.GetDescription(TLoaderSingleton.GetSingleton().RessourceLoader);
            if (m_InterfaceBuilderDescr != null) {
                m_ConcreteInterfaceBuilderDescr = m_InterfaceBuilderDescr.CreateConcreteInterfaceBuilder<TConcreteInterfaceBuilder>();
            }
        }

        protected override void OnGUI() {
            // Hands the cached builders to the shared layout code.
            Draw(MyRect, ArtifactInstance, m_InterfaceBuilder, m_ConcreteInterfaceBuilder, m_InterfaceBuilderDescr, m_ConcreteInterfaceBuilderDescr);
        }

        #endregion This

        /// <summary>
        /// Stateless entry point for callers with no TArtifactDetail control, such as the hint
        /// drawn from TArtifactViewer. It repeats the constructor's lookups on every call, so each
        /// call builds fresh builders.
        /// </summary>
        public static void Draw(Rect rect, TArtifactInstance artifactInstance) {
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);
            TInterfaceBuilder interfaceBuilder = artifact.GetDoc(TLoaderSingleton.GetSingleton().RessourceLoader, true, true, artifactInstance.Echelon);
            TConcreteInterfaceBuilder concreteInterfaceBuilder = null;
            if (interfaceBuilder != null) {
                concreteInterfaceBuilder = interfaceBuilder.CreateConcreteInterfaceBuilder<TConcreteInterfaceBuilder>();
            }
            TInterfaceBuilder interfaceBuilderDescr = artifact.GetDescription(TLoaderSingleton.GetSingleton().RessourceLoader);
            TConcreteInterfaceBuilder concreteInterfaceBuilderDescr = null;
            if (interfaceBuilderDescr != null) {
                concreteInterfaceBuilderDescr = interfaceBuilderDescr.CreateConcreteInterfaceBuilder<TConcreteInterfaceBuilder>();
            }
            Draw(rect, artifactInstance, interfaceBuilder, concreteInterfaceBuilder, interfaceBuilderDescr, concreteInterfaceBuilderDescr);
        }

        /// <summary>
        /// Formats a bonus with an explicit sign only when it is positive: 3 gives "+3", 0 gives
        /// "0" and -2 gives "-2". The invariant culture keeps the digits and minus sign the same in
        /// every locale.
        /// </summary>
        private static string AddPlus_IFN(Int32 value) {
            if (value > 0) {
                return "+" + value.ToString(CultureInfo.InvariantCulture);
            }
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Any builder may be null, and each null builder only removes its own block from the
        /// layout. The artifact is looked up again here because only the instance is passed in.
        /// </summary>
        private static void Draw(Rect rect, TArtifactInstance artifactInstance, TInterfaceBuilder interfaceBuilder, TConcreteInterfaceBuilder concreteInterfaceBuilder, TInterfaceBuilder interfaceBuilderDescr, TConcreteInterfaceBuilder concreteInterfaceBuilderDescr) {
            // Filled first so that every image and label drawn afterwards sits on top of it.
            THelperGUI.ColoredArea(rect, new TColor(255, 0, 0, 0));
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);
            // All content is placed in this rect, obtained from Grow with -5, rather than in the
            // full rect.
            Rect artifactRect = THelperRect.Grow(rect, -5f);
            // Rare-bonus layout: the left square of the top half holds the image with its quality
            // background and echelon badge. The left square of the bottom half holds the quality
            // and echelon texts. The area right of the top square holds the name, documentation
            // and stat columns.
            if (artifact.CanProvideRareBonus()) {
                Rect rectDoc;
                // SubRectSquaredLeft returns a square at the left edge and writes the rest of the
                // rect to its out parameter. The remainder written to rectDoc here is overwritten
                // by the next call, so only the top half's remainder is used.
                Rect rectArtifact = THelperRect.SubRectSquaredLeft(THelperRect.SubRect(artifactRect, 0f, 0.5f, 1f, 0.5f), out rectDoc);
                THelperGUI.Label(THelperRect.SubRect(rectArtifact, 0f, 0f, 1f, 0.5f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(TLoaderSingleton.LANGUAGE_FOR_CARTOON, THelperArtifact.QualityAsSmallString(artifactInstance.Quality(artifact))), "ItalicText");
                // Echelon is zero-based but shown one-based: echelon 0 displays "Echelon 1/3".
                THelperGUI.Label(THelperRect.SubRect(rectArtifact, 0f, 0.5f, 1f, 0.5f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(TLoaderSingleton.LANGUAGE_FOR_CARTOON, "Echelon {0}/3", artifactInstance.Echelon + 1), "ItalicText");
                Rect rectImageMask = THelperRect.SubRectSquaredLeft(THelperRect.SubRect(artifactRect, 0f, 0f, 1f, 0.5f), out rectDoc);
                // Three layers, in order: the quality background, the artifact's ground image over
                // it, then the echelon badge in the upper-left half of the square.
                THelperGUI.Image(rectImageMask, THelperArtifact.QualityAsBackgroundImage(artifactInstance.Quality(artifact)));
                THelperGUI.Image(rectImageMask, artifact.IdImageVerOnGround);
                THelperGUI.Image(THelperRect.SubRect(rectImageMask, 0.05f, 0.05f, 0.5f, 0.5f), THelperArtifact.EchelonAsImage(artifactInstance.Echelon));

                // rectDoc came from the top half only, so its height is reset to the full inset
                // height and the name, documentation and stat columns span both halves.
                rectDoc.height = artifactRect.height;
                // Two thirds of the remaining width go to the name and documentation, and the last
                // third to the stat column.
                Rect rect1 = THelperRect.SubRect(rectDoc, 0f, 0f, 0.666f, 1f);
                rectDoc = THelperRect.SubRect(rectDoc, 0.666f, 0f, 0.333f, 1f);

                THelperGUI.Label(THelperRect.SubRect(rect1, 0f, 0f, 1f, 0.3f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey), "CursedText");
                // The documentation fills the lower 70% under the 30% name strip; no description
                // is drawn in this layout.
                if (interfaceBuilder != null) {
                    TConcreteInterfaceBuilderViewer.Draw(THelperRect.SubRect(rect1, 0f, 0.3f, 1f, 0.7f), interfaceBuilder, concreteInterfaceBuilder, 1, false, null);
                }

                Rect text;
                // Four stat rows, each a quarter of the height, with a square icon on the left and
                // the signed value to its right. Each value is the instance's own bonus plus the
                // artifact's bonus for that echelon: an instance BonusAgility of 2 and an artifact
                // agility of 1 show "+3".
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(rectDoc, 0f, 0f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.AgilityIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusAgility + artifact.GetBonusAgility(artifactInstance.Echelon)));
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(rectDoc, 0f, 0.25f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.DamageIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusDamage + artifact.GetBonusDamage(artifactInstance.Echelon)));
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(rectDoc, 0f, 0.5f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.LuckIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusLuck + artifact.GetBonusLuck(artifactInstance.Echelon)));
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(rectDoc, 0f, 0.75f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.WisdomIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusWisdom + artifact.GetBonusWisdom(artifactInstance.Echelon)));
            } else if (artifact.IsUniqueForPlayer) {
                Rect rectImageMask = THelperRect.SquareCenter(THelperRect.SubRect(artifactRect, 0f, 0f, 0.25f, 0.25f));
                THelperGUI.Image(rectImageMask, TConst.GetSingleton().Image.OutGameGUI.ArtifactNoBonusBackground);
                THelperGUI.Image(rectImageMask, artifact.IdImageVerOnGround);

                THelperGUI.Label(THelperRect.SubRect(artifactRect, 0.25f, 0f, 0.75f, 0.125f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey), "CursedText");
                if (interfaceBuilder != null) {
                    TConcreteInterfaceBuilderViewer.Draw(THelperRect.SubRect(artifactRect, 0.25f, 0.125f, 0.75f, 0.125f), interfaceBuilder, concreteInterfaceBuilder, 1, false, null);
                }
                // Quality row at 25% down: a square icon in the first 10% of the width and the
                // quality string in the other 90%.
                THelperGUI.Image(THelperRect.SquareCenter(THelperRect.SubRect(artifactRect, 0f, 0.25f, 0.1f, 0.1f)), THelperArtifact.QualityAsImage(artifactInstance.Quality(artifact)));
                THelperGUI.Label(THelperRect.SubRect(artifactRect, 0.1f, 0.25f, 0.9f, 0.1f), THelperArtifact.QualityAsString(artifactInstance.Quality(artifact)));
            } else {
                // Default layout: it is the same as the rare-bonus one but has no quality or
                // echelon display and can show the description.
                Rect doc;
                Rect artifactImageRect = THelperRect.SubRectSquaredLeft(THelperRect.SubRect(artifactRect, 0f, 0f, 1f, 0.5f), out doc);
                // The no-bonus background is drawn only for artifacts that need space and are not
                // gold, matching the rule in TArtifactViewer.
                if (!artifact.NoSpaceNeeded && artifact.Id != TArtifactConst.GOLD) {
                    THelperGUI.Image(artifactImageRect, TConst.GetSingleton().Image.OutGameGUI.ArtifactNoBonusBackground);
                }
                THelperGUI.Image(artifactImageRect, artifact.IdImageVerOnGround);

                // As in the rare-bonus layout, the column height is reset from the top half to the
                // full inset height.
                doc.height = artifactRect.height;
                Rect rect1 = THelperRect.SubRect(doc, 0f, 0f, 0.666f, 1f);
                doc = THelperRect.SubRect(doc, 0.666f, 0f, 0.333f, 1f);

                THelperGUI.Label(THelperRect.SubRect(rect1, 0f, 0f, 1f, 0.3f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey), "CursedText");
                // With both blocks present, the description takes 30–65% of the height and the
                // documentation 65–100%. With only one present, it takes 30–100%. With neither,
                // only the name is drawn.
                if (interfaceBuilderDescr != null) {
                    if (interfaceBuilder != null) {
                        TConcreteInterfaceBuilderViewer.Draw(THelperRect.SubRect(rect1, 0f, 0.65f, 1f, 0.35f), interfaceBuilder, concreteInterfaceBuilder, 1, false, null);
                        TConcreteInterfaceBuilderViewer.Draw(THelperRect.SubRect(rect1, 0f, 0.3f, 1f, 0.35f), interfaceBuilderDescr, concreteInterfaceBuilderDescr, 1, true, null);
                    } else {
                        TConcreteInterfaceBuilderViewer.Draw(THelperRect.SubRect(rect1, 0f, 0.3f, 1f, 0.7f), interfaceBuilderDescr, concreteInterfaceBuilderDescr, 1, true, null);
                    }
                } else if (interfaceBuilder != null) {
                    TConcreteInterfaceBuilderViewer.Draw(THelperRect.SubRect(rect1, 0f, 0.3f, 1f, 0.7f), interfaceBuilder, concreteInterfaceBuilder, 1, false, null);
                }

                // The same four stat rows as in the rare-bonus layout, using the same
                // instance-plus-echelon sums.
                Rect text;
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(doc, 0f, 0f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.AgilityIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusAgility + artifact.GetBonusAgility(artifactInstance.Echelon)));
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(doc, 0f, 0.25f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.DamageIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusDamage + artifact.GetBonusDamage(artifactInstance.Echelon)));
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(doc, 0f, 0.5f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.LuckIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusLuck + artifact.GetBonusLuck(artifactInstance.Echelon)));
                THelperGUI.Image(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(doc, 0f, 0.75f, 1f, 0.25f), out text), TConst.GetSingleton().Image.Unit.WisdomIcon);
                THelperGUI.Label(text, AddPlus_IFN(artifactInstance.BonusWisdom + artifact.GetBonusWisdom(artifactInstance.Echelon)));
            }
        }
    }
}
