/*
 * Control that previews one unit type: its translated name, bestiary text, an animation and its
 * dynamic info panel. SetUnitType asks the resource loader for the type. OnUnitTypeLoaded, called
 * at once when the type is cached or later by the loader, stores it and finds the rest and attack
 * animations with their scales. OnGUI draws the panel each frame and retries animation lookups
 * that came back zero. While the animation area is pressed it plays the attack animation,
 * otherwise the rest animation.
 */
using System;
using Common.CommandBase;
using Common.Geom;
using Common.ODX;
using UnityEngine;
using Common.Helper;
using Common.Generic;
using Common.Unit;
using Common.World;
using Common.Protocol;
using Common.Geom;
using Common.Avatar;
using Message.Unit;
using Message.Image;
using Message.Sound;
using Message.Avatar;
using Message.Unit;
using Message.Ressource;
using Client.CommandRendering;
using Client.Loader;
using Controls;
using Player;
using InGameGUI;
using Loader;
using UnitTemplate.UnitType;

namespace Controls
{
    public class TUnitTypeChoice : TControlWithControlList, IOnUnitTypeLoaded
    {
        /// <summary>
        /// Id most recently requested through SetUnitType; callbacks for any other id are ignored.
        /// </summary>
        private int m_IdVer;
        private TUnitTypeCacheElement m_UnitTypeCacheElement;
        /// <summary>
        /// Animation ids found for the current type, 0 while none has been found.
        /// </summary>
        private int m_RestAnim, m_ShootAnim;
        /// <summary>
        /// Rest and shoot scales come from the FX scale commands, the default scale from the
        /// template's DefaultSize.
        /// </summary>
        private double m_RestScale, m_ShootScale, m_DefaultScale;
        private TAnimationPlayer m_AnimationPlayer;
        private TDynamicInfo m_DynamicInfo;

        public TUnitTypeChoice(Rect rect)
            : base(rect)
        {
            Rect rectAnimation = InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(MyRect, 0, 0.13f, 1, 0.37f));
            m_AnimationPlayer = new TAnimationPlayer(rectAnimation, TMsgStructImage.LIMIT_PIXEL);
            AddControl(m_AnimationPlayer);
        }

        protected override void OnGUI()
        {
            THelperGUI.Box(MyRect);

            // Inner area 5 pixels in from the border, used for the title and as the bottom limit
            // of the info panel.
            Rect rect1 = THelperRect.Grow(MyRect, -5);

            // Until a type is loaded only the empty box is drawn.
            if (m_UnitTypeCacheElement != null)
            {
                DrawControls();

                THelperGUI.Label(InGameGUI.THelperRect.SubRect(rect1, 0, 0, 1, 0.05f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(m_UnitTypeCacheElement.I18NKey), "BoldText");

                Rect rectAnimation = InGameGUI.THelperRect.SquareCenter(THelperRect.SubRect(MyRect, 0, 0.13f, 1, 0.30f));

                Rect rectTextDescriptionBestiary = THelperRect.SubRect(MyRect, 0, 0.43f, 1, 0.17f);
                THelperGUI.Label(rectTextDescriptionBestiary, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_UnitTypeCacheElement.Name + "_BestiaryDoc"), "ItalicText");

                bool isPressed, touchIdMayBe;
                Vector2 position = THelperGUI.GetMouseOrTouchPosition(out isPressed, out touchIdMayBe);

                // An id of 0 means no animation was found, for example because the FX was not
                // loaded yet, so the lookup is retried every frame until it succeeds.
                if (m_RestAnim == 0)
                {
                    m_RestAnim = FindIdAnimationVerRestOrZero(out m_RestScale);
                }
                if (m_ShootAnim == 0)
                {
                    m_ShootAnim = FindIdAnimationVerAttackOrZero(out m_ShootScale);
                }

                // LoadAnimation runs only when the wanted id differs from the playing one, so
                // holding or releasing does not restart the animation every frame.
                if (isPressed && rectAnimation.Contains(position))
                {
                    if (m_AnimationPlayer.IdAnimationVer != m_ShootAnim)
                    {
                        // Scale is FX scale times default scale times 110 over the control width;
                        // e.g. 1.0 * 1.0 * 2 * 55 / 220 gives 0.5.
                        m_AnimationPlayer.LoadAnimation(m_ShootAnim, (float)(m_ShootScale * m_DefaultScale * 2 * 55 / this.MyRect.width), 1);
                    }
                }
                else
                {
                    if (m_AnimationPlayer.IdAnimationVer != m_RestAnim)
                    {
                        m_AnimationPlayer.LoadAnimation(m_RestAnim, (float)(m_RestScale * m_DefaultScale * 2 * 55 / this.MyRect.width), 2);
                    }
                }

                if (m_DynamicInfo != null)
                {
                    // Converts the pixel area below the description into screen proportions and
                    // insets it. It starts 0.04 below the text and 0.05 in from each side, and
                    // ends 0.04 above the inner area's bottom.
                    Rect rectTempInPercent = THelperRect.CreateRect(rectTextDescriptionBestiary.xMin.ToWidthProportion() + 0.05f, rectTextDescriptionBestiary.yMax.ToHeightProportion() + 0.04f,
                           rectTextDescriptionBestiary.width.ToWidthProportion() - 0.1f, (rect1.yMax - rectTextDescriptionBestiary.yMax).ToHeightProportion() - 0.08f);
                    THelperGUI.DynamicInfo(rectTempInPercent, m_DynamicInfo, true);
                }
            }
        }

        /// <summary>
        /// Records the wanted id before asking the loader, passing this so the loader can call
        /// OnUnitTypeLoaded later. If the type is not cached yet, the current type is dropped and
        /// the player gets animation id 0.
        /// </summary>
        internal void SetUnitType(int idUnitTypeVer)
        {
            m_IdVer = idUnitTypeVer;
            TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idUnitTypeVer, this);
            if (unitTypeCacheElement != null)
            {
                OnUnitTypeLoaded(idUnitTypeVer);
            }
            else
            {
                m_UnitTypeCacheElement = null;
                m_AnimationPlayer.LoadAnimation(0, 1, 1);
            }
        }

        /// <summary>
        /// Looks up the FX and searches its command; an FX that is not found gives animation 0 and
        /// scale 1.
        /// </summary>
        private int FindIdAnimationVerOrZero(int idFXVer, out double scale)
        {
            TFXCacheElement fxCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(idFXVer);
            if (fxCacheElement != null)
            {
                return FindIdAnimationVerOrZero(fxCacheElement.Command, out scale);
            }
            else
            {
                scale = 1;
                return 0;
            }
        }
        /// <summary>
        /// Walks the whole command tree. The first 8-direction animation found supplies its
        /// AnimationS id. Each scale command overwrites scale with the mean of its end X and Y, so
        /// the last one wins; e.g. 1.2 and 0.8 give 1.0. With no matches the result is 0 with scale
        /// 1.
        /// </summary>
        private int FindIdAnimationVerOrZero(TCommand command, out double scale)
        {
            TODXExplorer explorer = new TODXExplorer();
            scale = 1;
            int animation = 0;
            foreach (TSuper super in explorer.DeepExplore(command))
            {
                if (super is TCommandPlayAnimationTime8Directions)
                {
                    TCommandPlayAnimationTime8Directions commandPlayAnimationTime8Directions = super as TCommandPlayAnimationTime8Directions;
                    if (animation == 0)
                    {
                        animation = commandPlayAnimationTime8Directions.AnimationS;
                    }
                }
                else if (super is TCommandScale)
                {
                    scale = 0.5 * ((super as TCommandScale).EndScaleX + (super as TCommandScale).EndScaleY);
                }
            }
            return animation;
        }
        /// <summary>
        /// Type checks run in this order and the first match supplies RestFX; no loaded type, or a
        /// template of none of these types, gives 0 and scale 1.
        /// </summary>
        private int FindIdAnimationVerRestOrZero(out double scale)
        {
            if (m_UnitTypeCacheElement != null)
            {
                TUnitTemplateData unitTemplateData = m_UnitTypeCacheElement.UnitTemplateData;
                {
                    if (unitTemplateData is TUnitTemplateDataMoverShooter)
                    {
                        return FindIdAnimationVerOrZero((unitTemplateData as TUnitTemplateDataMoverShooter).RestFX, out scale);
                    }
                    else if (unitTemplateData is TUnitTemplateDataMoverHealer)
                    {
                        return FindIdAnimationVerOrZero((unitTemplateData as TUnitTemplateDataMoverHealer).RestFX, out scale);
                    }
                    else if (unitTemplateData is TUnitTemplateDataMover)
                    {
                        return FindIdAnimationVerOrZero((unitTemplateData as TUnitTemplateDataMover).RestFX, out scale);
                    }
                }
            }
            scale = 1;
            return 0;
        }
        /// <summary>
        /// Shooters use their shoot FX and healers their heal FX, resolved through the resource
        /// loader. A plain mover falls back to its rest FX, so its attack and rest animations are
        /// the same.
        /// </summary>
        private int FindIdAnimationVerAttackOrZero(out double scale)
        {
            if (m_UnitTypeCacheElement != null)
            {
                TUnitTemplateData unitTemplateData = m_UnitTypeCacheElement.UnitTemplateData;
                {
                    if (unitTemplateData is TUnitTemplateDataMoverShooter)
                    {
                        return FindIdAnimationVerOrZero((unitTemplateData as TUnitTemplateDataMoverShooter).ShootFX.GetShootFX(TLoaderSingleton.GetSingleton().RessourceLoader), out scale);
                    }
                    else if (unitTemplateData is TUnitTemplateDataMoverHealer)
                    {
                        return FindIdAnimationVerOrZero((unitTemplateData as TUnitTemplateDataMoverHealer).HealFX.GetShootFX(TLoaderSingleton.GetSingleton().RessourceLoader), out scale);
                    }
                    else if (unitTemplateData is TUnitTemplateDataMover)
                    {
                        return FindIdAnimationVerOrZero((unitTemplateData as TUnitTemplateDataMover).RestFX, out scale);
                    }
                }
            }
            scale = 1;
            return 0;
        }

        /// <summary>
        /// Acts only when the loader's element differs from the stored one and its id is still the
        /// last one requested, so a late callback from an earlier SetUnitType call cannot replace
        /// the current type.
        /// </summary>
        public void OnUnitTypeLoaded(int idUnitTypeVer)
        {
            TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idUnitTypeVer, this);
            if (m_UnitTypeCacheElement != unitTypeCacheElement)
            {
                if (m_IdVer == idUnitTypeVer)
                {
                    m_UnitTypeCacheElement = unitTypeCacheElement;

                    // Mean of the template's default width and height, e.g. 2 and 4 give 3.
                    m_DefaultScale = 0.5 * (m_UnitTypeCacheElement.UnitTemplateData.DefaultSize.X + m_UnitTypeCacheElement.UnitTemplateData.DefaultSize.Y);

                    m_RestAnim = FindIdAnimationVerRestOrZero(out m_RestScale);
                    m_ShootAnim = FindIdAnimationVerAttackOrZero(out m_ShootScale);
                    m_AnimationPlayer.LoadAnimation(m_RestAnim, (float)(m_RestScale * m_DefaultScale * 2 * 55 / this.MyRect.width), 2);

                    m_DynamicInfo = unitTypeCacheElement.GetOrCreateUnitType().GetDynamicInfo(null);
                }
            }
        }
    }
}
