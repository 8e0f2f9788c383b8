/*
 * Button whose label is translated on every draw and which pops the given modal from that modal's
 * own scene when clicked.
 */
using System;
using UnityEngine;
using InGameGUI;

namespace Controls
{
    public class TButtonCloseModal : TControl
    {
        private TModal m_Modal;
        private String m_TextToTranslate;

        public TButtonCloseModal(Rect rect, TModal modal, string textToTranslate)
            : base(rect)
        {
            this.m_Modal = modal;
            this.m_TextToTranslate = textToTranslate;
        }

        protected override void OnGUI()
        {
            // The text is looked up again each frame rather than stored, so the label follows
            // whatever the resource loader returns at draw time.
            if (THelperGUI.Button(MyRect, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, this.m_TextToTranslate)))
            {
                this.m_Modal.Scene.PopModal(this.m_Modal);
            }
        }
    }
}
