/*
 * A two-state image toggle whose value is held outside it. Each frame it polls funcIsTrue and
 * shows the true or false image, with a yellow halo while the pointer is over it, GUI is enabled
 * and no modal is open. On a throttled press it calls actionOnClick with the opposite of the
 * polled value. It starts with a transparent image and draws its real image on the first update.
 */
using Client.Particle;
using Common;
using Common.Geom;
using Message.Ressource;
using UnityEngine;
using System;

namespace InGameGUI
{
    public class TGUIToggle : TGUITexture
    {
        public TGUIToggle(
            TGUIManager guiManager,
            Rect rect,
            float z,
            int idImageVerTrue,
            int idImageVerFalse,
            Func<bool> funcIsTrue,
            Action<bool> actionOnClick
            )
            : base(
            guiManager,
            rect, 
            z,
            TImageConst.Transparent
            )
        {
            this.m_IdImageVerTrue = idImageVerTrue;
            this.m_IdImageVerFalse = idImageVerFalse;
            this.m_ActionOnClick = actionOnClick;
            this.m_FuncIsTrue = funcIsTrue;
            this.m_DateLastClick = DateTime.UtcNow;
            // This forces the first OnUpdate to set the image, even though the highlight and value
            // fields start out equal to their defaults.
            this.m_IsFirstDraw = true;
        }

        private int m_IdImageVerTrue;
        private int m_IdImageVerFalse;
        private bool m_IsHighlighted;
        private bool m_IsTrue;
        private bool m_IsFirstDraw;
        private Func<bool> m_FuncIsTrue;
        private Action<bool> m_ActionOnClick;
        private DateTime m_DateLastClick;
        private bool m_HasKeyCode;

        private static readonly TColorTransform ColorTransformHighLighted = new TColorTransformHalo(TColor.Yellow, 10, false);

        public override void OnUpdate(Vector2 mousePosition, bool isValid, bool isStaticEnoughForHint)
        {
            base.OnUpdate(mousePosition, isValid, isStaticEnoughForHint);
            // highlight check
            bool isHighlighted =
                IsMouseOrTouchInside(mousePosition, isValid)
                && !Player.TScene.CurrentScene.IsGUIDisabled
                && Player.TScene.CurrentScene.ModalStack.Count == 0
                ;

            // The value is polled every frame, so a change made elsewhere updates the image
            // without any call on the toggle.
            bool isTrue = m_FuncIsTrue();
            // Four images are possible, true or false, each plain or haloed, and one is loaded
            // only when an input has changed.
            if (m_IsHighlighted != isHighlighted || m_IsTrue != isTrue || m_IsFirstDraw)
            {
                m_IsFirstDraw = false;
                m_IsHighlighted = isHighlighted;
                m_IsTrue = isTrue;
                if (m_IsHighlighted)
                {
                    if (isTrue)
                    {
                        this.SetImage(m_IdImageVerTrue, ColorTransformHighLighted);
                    }
                    else
                    {
                        this.SetImage(m_IdImageVerFalse, ColorTransformHighLighted);
                    }
                }
                else
                {
                    if (isTrue)
                    {
                        this.SetImage(m_IdImageVerTrue);
                    }
                    else
                    {
                        this.SetImage(m_IdImageVerFalse);
                    }
                }
            }

            // on click
            if (m_IsHighlighted)
            {
                // Same 0.2-second throttle as the button, from creation and from the last click.
                if (m_DateLastClick < DateTime.UtcNow.AddSeconds(-0.20) && THelperGUI.StartMouseOrTouchDown())
                {
                    m_DateLastClick = DateTime.UtcNow;
                    // The toggle does not store the new value. It passes the requested value, and
                    // the image follows once funcIsTrue reports it on a later frame. Example: if
                    // the polled value is false, a click calls actionOnClick(true).
                    this.m_ActionOnClick(!isTrue);
                }
            }
        }
    }
}
