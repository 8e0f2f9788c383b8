/*
 * A full-screen modal layer that draws a dimmed backdrop and a decorative frame sized around its
 * child controls. It can add currency counters, sound, achievements, rankings, bestiary, close and
 * quit widgets before drawing its children. Callers add controls, then call CenterAllControl,
 * which moves them to the screen centre and turns on the close button. Pressing that button asks
 * the owning scene to pop the modal. OnIsTopChange sends a game-speed command to the server when
 * the scene is a world scene, and OnClose resets touch state and forwards the close to the dialog.
 */
namespace Controls
{
    using Client;
    using Client.Particle;
    using Common;
    using Common.Geom;
    using Common.Server;
    using InGameGUI;
    using Loader;
    using Message.Ressource;
    using Player;
    using Player.Avatar;
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class TModal : TControlWithControlList
    {
        public readonly Player.TScene Scene;
        private bool m_IsClosed;
        private EQuantityStyle m_DiamondQuantityStyle;
        private EQuantityStyle m_GoldEQuantityStyle;
        private bool m_AddSoundOnOff;
        private bool m_AddCloseButton;
        private bool m_AddQuitInGame;
        private TAvatarContainer m_AvatarContainerOrNull;
        private TDialogModal m_DialogModalOrNull;

        /// <summary>
        /// This constructor leaves the quit button off and both currency counters at None.
        /// </summary>
        public TModal(Player.TScene scene, bool addSoundOnOff, TDialogModal dialogModalOrNull) : base(new Rect(0f, 0f, 1f, 1f))
        {
            this.Scene = scene;
            this.m_GoldEQuantityStyle = EQuantityStyle.None;
            this.m_DiamondQuantityStyle = EQuantityStyle.None;
            this.m_AddSoundOnOff = addSoundOnOff;
            this.m_AvatarContainerOrNull = null;
            this.m_DialogModalOrNull = dialogModalOrNull;
        }

        public TModal(Player.TScene scene, EQuantityStyle goldQuantityStyle, EQuantityStyle diamondQuantityStyle, bool addSoundOnOff, bool addQuitInGame, TAvatarContainer avatarContainerOrNull, TDialogModal dialogModalOrNull) : base(new Rect(0f, 0f, 1f, 1f))
        {
            this.Scene = scene;
            this.m_AddQuitInGame = addQuitInGame;
            this.m_GoldEQuantityStyle = goldQuantityStyle;
            this.m_DiamondQuantityStyle = diamondQuantityStyle;
            this.m_AddSoundOnOff = addSoundOnOff;
            this.m_AvatarContainerOrNull = avatarContainerOrNull;
            this.m_DialogModalOrNull = dialogModalOrNull;
        }

        public override void AddControl(TControl control)
        {
            base.AddControl(control);
        }

        public override void InsertControl(TControl control)
        {
            base.InsertControl(control);
        }

        public override void RemoveControl(TControl control)
        {
            base.RemoveControl(control);
        }

        private void CenterAll()
        {
            // This is the top-left point that would centre the children's bounding rect on screen.
            // For example, a 1000-pixel-wide screen and a 600-wide bounding rect give x = 200.
            Vector2 vector = new Vector2(0.5f * (((float) Screen.width) - base.BoundingRect.width), 0.5f * (((float) Screen.height) - base.BoundingRect.height));
            // The translation moves the bounding rect's corner to that point, then a further 4% of
            // the screen height down: 32 pixels on an 800-pixel-high screen.
            Vector2 translate = new Vector2(vector.x - base.BoundingRect.xMin, (((float) Screen.height) * 0.04f) + (vector.y - base.BoundingRect.yMin));
            int num = 0;
            while (num < base.ControlList.Count)
            {
                TControl control = base.ControlList[num];
                control.Translate(translate);
                num++;
            }
            // The bounding rect is recomputed after the children move, so the frame drawn in OnGUI
            // follows them.
            base.UpdateBoundingRect();
        }

        public void CenterAllControl(bool addCloseButton = true)
        {
            // Only controls already added are moved, so this must be called after the content is
            // complete.
            this.CenterAll();
            this.m_AddCloseButton = addCloseButton;
            this.m_IsClosed = true;
        }

        public override void ClearControls()
        {
            base.ClearControls();
            this.m_IsClosed = false;
        }

        public void AddButtonClose(Rect rect, string textToTranslate = "Close")
        {
            TButtonCloseModal control = new TButtonCloseModal(rect, this, textToTranslate);
            this.AddControl(control);
        }

        /// <summary>
        /// Gaining the top position sends SetGameSpeed(true) and losing it sends
        /// SetGameSpeed(false). Scenes other than TSceneWorld send nothing.
        /// </summary>
        public void OnIsTopChange(bool isOnTop)
        {
            if (isOnTop)
            {
                if (this.Scene is TSceneWorld)
                {
                    (this.Scene as TSceneWorld).SendCommandServer(new TCommandServerSetGameSpeed(true));
                }
            }
            else if (this.Scene is TSceneWorld)
            {
                (this.Scene as TSceneWorld).SendCommandServer(new TCommandServerSetGameSpeed(false));
            }
        }

        protected override void OnGUI()
        {
            // The dialog's own GUI step runs first each frame, before the backdrop and frame are
            // drawn.
            if (this.m_DialogModalOrNull != null)
            {
                this.m_DialogModalOrNull.DoOnGUI();
            }
            // Black with alpha 128 of 255 is stretched over the whole window to dim whatever lies
            // behind the modal.
            IApplyTexture2D colorTexture = (TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(Common.Geom.TColor.FromArgb(128, 0, 0, 0));
            THelperGUI.Image(THelperRect.FullWindow, colorTexture);
            // The frame pads the content: a 430-wide content gives a 500-wide frame. The height is
            // content height / 0.87 plus a header strip of width * 35 / 497, so a 435-high content
            // gives 500 + about 35.2.
            float num = base.BoundingRect.width / 0.86f;
            float num2 = (base.BoundingRect.height / 0.87f) + ((num * 35f) / 497f);
            float x = base.BoundingRect.center.x - (num * 0.5f);
            // The frame top sits half the padded height plus the header strip above the content
            // centre, then moves down by 3.5% of the content height.
            float num4 = base.BoundingRect.center.y - ((((base.BoundingRect.height / 0.87f) * 0.5f) + ((num * 35f) / 497f)) - (0.035f * base.BoundingRect.height));
            // The frame height is clipped so its bottom never goes past the screen.
            if ((num4 + num2) > Screen.height)
            {
                num2 = ((float) Screen.height) - num4;
            }
            Rect rect = new Rect(x, num4, num, num2);
            THelperGUI.Label(THelperRect.OutGameTop(rect), string.Empty, "BackgroundTop");
            THelperGUI.Label(THelperRect.OutGameBottom(rect), string.Empty, "BackgroundBottom");
            THelperGUI.Label(THelperRect.Grow(THelperRect.OutGameSkull(rect), 5f), string.Empty, "IconFrame");
            THelperGUI.Label(THelperRect.OutGameSkull(rect), string.Empty, "Skull");
            if (this.m_DiamondQuantityStyle != EQuantityStyle.None)
            {
                TUserDiamond.Draw(rect, this.m_DiamondQuantityStyle == EQuantityStyle.WithPlus);
            }
            if ((this.m_GoldEQuantityStyle != EQuantityStyle.None) && (this.m_AvatarContainerOrNull != null))
            {
                TAvatarGold.Draw(rect, this.m_GoldEQuantityStyle == EQuantityStyle.WithPlus, this.m_AvatarContainerOrNull);
            }
            if (this.m_AddSoundOnOff)
            {
                TSoundOnOff.Draw(rect);
                TButtonAchievements.Draw(rect);
                TButtonAchievementsDaily.Draw(rect);
                TButtonRankings.Draw(rect);
                if (this.m_AvatarContainerOrNull != null)
                {
                    TButtonBestiary.Draw(rect, this.m_AvatarContainerOrNull);
                }
            }
            // The close widget is drawn only after CenterAllControl(true). When Draw reports a
            // press, the scene removes this modal.
            if (this.m_AddCloseButton && TButtonPopOutGameScene.Draw(rect, false))
            {
                this.Scene.PopModal(this);
            }
            if (this.m_AddQuitInGame)
            {
                TButtonQuitInGame.Draw(rect, this);
            }
            base.DrawControls();
        }

        /// <summary>
        /// Resets the mouse or touch press-time tracking and releases the joystick freeze on touch
        /// 0, then lets the dialog run its own close logic.
        /// </summary>
        internal void OnClose()
        {
            THelperGUI.ResetDateStartMouseOrTouchDown();
            THelperGUI.SetFreezeTouch0ForJoystick(false);
            if (this.m_DialogModalOrNull != null)
            {
                this.m_DialogModalOrNull.OnClose();
            }
        }

        public string Name
        {
            // Returns the dialog's runtime type name, or an empty string when there is no dialog.
            get
            {
                if (this.m_DialogModalOrNull != null)
                {
                    return this.m_DialogModalOrNull.GetType().Name;
                }
                return string.Empty;
            }
        }
    }
}
