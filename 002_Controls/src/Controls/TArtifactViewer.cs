/*
 * Draws an artifact's icon inside a rect, layering a background chosen by the artifact's kind, the
 * ground image and, for rare-bonus artifacts, an echelon badge. When hints are enabled and the
 * pointer is pressed over the rect, it queues a TArtifactDetail panel on THelperGUI.PostGUIList
 * instead of drawing it at once.
 */
using System;
using Common.Avatar;
using InGameGUI;
using Loader;
using Message.Ressource;
using UnityEngine;

namespace Controls {
    public class TArtifactViewer : TControl {

        #region This
        public readonly TArtifactInstance ArtifactInstance;
        private Boolean m_DisplayHint;
        public TArtifactViewer(Rect rect, TArtifactInstance artifactInstance, Boolean displayHint) :
            base(rect) {
            ArtifactInstance = artifactInstance;
            m_DisplayHint = displayHint;
        }

        protected override void OnGUI() {
            Draw(MyRect, ArtifactInstance, m_DisplayHint);
        }

        #endregion This

        public static void Draw(Rect rect, TArtifactInstance artifactInstance, Boolean displayHint) {
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);
            // Rare-bonus artifacts get a background based on quality. Other artifacts get the
            // no-bonus background unless they need no space or are gold, in which case no
            // background is drawn.
            if (artifact.CanProvideRareBonus()) {
                THelperGUI.Image(rect, Player.Helper.THelperArtifact.QualityAsBackgroundImage(artifactInstance.Quality(artifact)));
            } else if (!artifact.NoSpaceNeeded && artifact.Id != TArtifactConst.GOLD) {
                THelperGUI.Image(rect, TConst.GetSingleton().Image.OutGameGUI.ArtifactNoBonusBackground);
            }
            THelperGUI.Image(rect, artifact.IdImageVerOnGround);
            // The badge is drawn after the ground image so it stays visible in the upper-left
            // corner.
            if (artifact.CanProvideRareBonus()) {
                THelperGUI.Image(THelperRect.SubRect(rect, 0.05f, 0.05f, 0.5f, 0.5f), Player.Helper.THelperArtifact.EchelonAsImage(artifactInstance.Echelon));
            }
            // The hint needs all of these: GUI enabled, hints requested, a pointer present, the
            // pointer inside the rect and the pointer pressed.
            if (GUI.enabled && displayHint) {
                Boolean hasMouseOrTouch;
                Boolean isMouseOrTouchDown;
                Vector2 mouseOrTouch = THelperGUI.GetMouseOrTouchPosition(out hasMouseOrTouch, out isMouseOrTouchDown);
                if (hasMouseOrTouch && rect.Contains(mouseOrTouch) && isMouseOrTouchDown) {
                    // The lambda captures local copies of the rect and instance. It places a 350
                    // by 160 hint rect relative to the slot and draws the full detail with the
                    // static TArtifactDetail.Draw.
                    Rect rect2 = rect;
                    TArtifactInstance artifactInstance2 = artifactInstance;
                    THelperGUI.PostGUIList.Add(() => {
                        Rect rectDoc = THelperGUI.HintRect(rect2, 350f, 160f, true);
                        TArtifactDetail.Draw(rectDoc, artifactInstance2);
                    });
                }
            }
        }

    }
}
