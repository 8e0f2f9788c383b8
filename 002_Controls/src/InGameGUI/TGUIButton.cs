/*
 * A clickable textured button. Each frame it checks whether the pointer is over it while the
 * scene's GUI is enabled and no modal is open, and shows a yellow-halo version of its image while
 * that holds. It calls the click action on a new press while hovered or on its optional key, at
 * most once every 0.2 seconds.
 */
using System;
using Client;
using Common.Geom;
using UnityEngine;

namespace InGameGUI
{
    public class TGUIButton : TGUITexture
    {
        public TGUIButton(
            TGUIManager guiManager,
            Rect rect,
            float z,
            int idImageVer,
            Action actionOnClick
            )
            : this(guiManager, rect, z, idImageVer, KeyCode.None, actionOnClick)
        {
        }

        public TGUIButton(
            TGUIManager guiManager,
            Rect rect, 
            float z,
            int idImageVer,
            KeyCode keyCode,
            Action actionOnClick
            )
            : base(
            guiManager, 
            rect, 
            z,
            idImageVer
            )
        {
            this.m_IdImageVer = idImageVer;
            this.m_ActionOnClick = actionOnClick;
            // Starting the click timestamp at creation ignores any press during the button's first
            // 0.2 seconds.
            this.m_DateLastClick = DateTime.UtcNow;
            // KeyCode.None means no shortcut, so m_HasKeyCode stays false and the keyboard branch
            // below never fires.
            if (keyCode != KeyCode.None)
            {
                m_HasKeyCode = true;
                m_KeyCode = keyCode;
            }
        }

        private int m_IdImageVer;
        private bool m_IsHighlighted;
        private Action m_ActionOnClick;
        private DateTime m_DateLastClick;
        private bool m_HasKeyCode;
        private KeyCode m_KeyCode;

        private static readonly Client.Particle.TColorTransform ColorTransformHighLighted = new Client.Particle.TColorTransformHalo(TColor.Yellow, 10, false);

        public override void OnUpdate(Vector2 mousePosition, bool isValid, bool isStaticEnoughForHint)
        {
            base.OnUpdate(mousePosition, isValid, isStaticEnoughForHint);
            // highlight check
            bool isHighlighted =
                IsMouseOrTouchInside(mousePosition, isValid)
                && !Player.TScene.CurrentScene.IsGUIDisabled
                && Player.TScene.CurrentScene.ModalStack.Count == 0;
            // The texture is reloaded only when the highlight state flips, not on every frame.
            if (m_IsHighlighted != isHighlighted)
            {
                m_IsHighlighted = isHighlighted;
                if (m_IsHighlighted)
                {
                    this.SetImage(m_IdImageVer, ColorTransformHighLighted);
                }
                else
                {
                    this.SetImage(m_IdImageVer);
                }
            }

            // on click
            if (m_DateLastClick < DateTime.UtcNow.AddSeconds(-0.20))
            {
                // The mouse path relies on the highlight, which already includes the modal and
                // GUI-disabled checks. The key path repeats those checks because it works without
                // hovering. Example: after a click at 1.00 s, a press at 1.15 s is ignored and one
                // at 1.21 s goes through.
                if (
                    (m_IsHighlighted && THelperGUI.StartMouseOrTouchDown())
                    || (
                        Player.TScene.CurrentScene.ModalStack.Count == 0
                        && !Player.TScene.CurrentScene.IsGUIDisabled
                        && m_HasKeyCode && Input.GetKeyDown(m_KeyCode)
                    )
                    )
                {
                    // This stores the current time, so the check above blocks further clicks
                    // for the next 0.2 seconds.
                    m_DateLastClick = DateTime.UtcNow;
                    this.m_ActionOnClick();
                }
            }
        }
    }
}
