/*
 * Serves as a base for loading scenes that show a progress bar and a Tapjoy free-diamonds button,
 * then replace themselves with the following scene. Each DoOnGUI call draws the bar from the
 * seconds elapsed since m_DateStart against the duration m_Time. Once that duration has passed and
 * the derived CanHide agrees, it pops this scene and pushes the stored next scene if there is one.
 * DrawLoadingBar is static and is reused by other scenes.
 */
using System;
using Common.Generic;
using InGameGUI;
using Loader;
using Message.Ressource;
using Player;
using UnityEngine;

namespace OutGameGUI
{
    public abstract class TAbstractSceneLoading : TScene
    {
        public static Texture2D TapjoyLogo;
        protected DateTime m_DateStart;
        protected double m_Time;

        /// <summary>
        /// The scene pushed after this one pops; null means the scene only pops.
        /// </summary>
        private TScene m_SceneAfterOrNull;
        private bool m_IsArmed;
        protected abstract bool CanHide();

        public TAbstractSceneLoading(TScene sceneAfter)
        {
            m_SceneAfterOrNull = sceneAfter;
        }

        protected Rect TapjoyButtonRect()
        {
            float x = 0.20f;
            float y = 0.7f;
            float w = 0.6f;
            float h = 0.15f;
            var r = THelperRect.CreateRect(x, y, w, h);
            return r;
        }

        public override void DoOnUpdate(Camera camera, double scale)
        {
            base.DoOnUpdate(camera, scale);
            // Pauses all audio on each update of this scene.
            AudioListener.pause = true;
        }

        public override void DoOnGUI()
        {
            DrawControls(false);
            DrawSoonAvailable_IFN();
            
            double secondsUp = (DateTime.UtcNow - m_DateStart).TotalSeconds;

            // The elapsed ratio is capped at m_Time and then at 1, and scaled by 0.9, so the bar
            // stops at 90%; with m_Time 3 and 1.5 seconds up, 0.5 draws 0.45.
            float proportion = (float)(Math.Min(secondsUp / m_Time, m_Time));
            if (proportion > 1)
            {
            	proportion = 1;
            }
            DrawLoadingBar(proportion * 0.9f);

            if (secondsUp >= m_Time && CanHide()) {
                PopScene();
                if (m_SceneAfterOrNull != null) {
                    PushScene(m_SceneAfterOrNull);
                }
            }

			var r = TapjoyButtonRect();
			THelperGUI.Box(r);
			Rect r2;
			THelperGUI.Image(THelperRect.SubRectSquaredLeft(r, out r2), TConst.GetSingleton().Image.Unit.DiamondIcon);
			THelperGUI.Image(THelperRect.SubRectSquaredRight(r2, out r2), TConst.GetSingleton().Image.Unit.DiamondIcon);
			var r4 = THelperRect.SubRectSquaredRight(r2, out r2);
			// Blinks the logo, which is shown during the first 0.7 of each elapsed second.
			if (secondsUp - Math.Floor(secondsUp) < 0.7) {
				THelperGUI.Image(r4, TapjoyLogo);
			}

			THelperGUI.Label(r2, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Get Free Diamonds!"), "LegendaryText");
			
			// The transparent button covers the whole offers box, so a click anywhere on it opens
			// the offers.
			if (THelperGUI.Button(r, TImageConst.Transparent)) {
                Loader.TLoggerUnity.m_This.Log(-1, () => "Tapjoy.ShowOffers!");
                TapjoyPlugin.ShowOffers();
                m_IsArmed = true;
            }

            // The flag is set and cleared within the same call, so the diamond reload runs once,
            // right after ShowOffers returns.
            if (m_IsArmed) {
                m_IsArmed = false;
                TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
            }

        }

        public static void DrawSoonAvailable_IFN()
        {
        }

        /// <summary>
        /// Draws a fixed framed panel with a localized caption and a purple bar filled to
        /// proportion.
        /// </summary>
        public static void DrawLoadingBar(float proportion)
        {
            var m_LoadingRect = THelperRect.CreateRect(0.2f, 0.35f, 0.6f, 0.25f);
			THelperGUI.Label(THelperRect.OutGameTop(m_LoadingRect), "", "BackgroundTop");
			THelperGUI.Label(THelperRect.OutGameBottom(m_LoadingRect), "", "BackgroundBottom");
			THelperGUI.Label(THelperRect.Grow(THelperRect.OutGameSkull(m_LoadingRect), 5), "", "IconFrame");
			THelperGUI.Label(THelperRect.OutGameSkull(m_LoadingRect), "", "Skull");
			
			
			THelperGUI.Label(THelperRect.CreateRect(0.25f, 0.45f, 0.50f, 0.05f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Loading..."), "LegendaryText");
            THelperGUI.ProportionBar(THelperRect.CreateRect(0.25f, 0.52f, 0.50f, 0.03f), proportion, Common.Geom.TColor.Purple);
        }

        public override bool IsLoading
        {
            get
            {
                return false;
            }
        }

        public override bool ShowCursor
        {
            get
            {
                return true;
            }
        }

    }
}
