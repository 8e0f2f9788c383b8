/*
 * Draws a clickable artifact slot: a common background, shown as a button when enabled or as a
 * plain image otherwise, and on top of it either the artifact through TArtifactViewer or a
 * placeholder image when the slot is empty. The control runs its click action when the button
 * reports a click.
 */
using System;
using Common.Avatar;
using InGameGUI;
using Loader;
using Message.Ressource;
using UnityEngine;

namespace Controls {
    public class TArtifactSlot : TControl {
        #region This
        private TArtifactInstance m_ArtifactInstanceOrNull;
        private Action m_ActionOnClick;
        /// <summary>
        /// Image id shown in place of an artifact when the slot is empty.
        /// </summary>
        private Int32 m_BackgroundImage;
        private Boolean m_DisplayHint;
        public TArtifactSlot(Rect rect, TArtifactInstance artifactInstanceOrNull, Action actionOnClick, Int32 backgroundImage, Boolean displayHint) :
            base(rect) {
            m_ArtifactInstanceOrNull = artifactInstanceOrNull;
            m_ActionOnClick = actionOnClick;
            m_BackgroundImage = backgroundImage;
            m_DisplayHint = displayHint;
        }

        /// <summary>
        /// Returns true only when the slot is enabled and its button reported a click; a disabled
        /// slot draws the same background as an image and always returns false.
        /// </summary>
        public static Boolean Draw(Rect rect, TArtifactInstance artifactInstanceOrNull, Boolean isEnabled, Int32 backgroundImage, Boolean displayHint) {
            Boolean result = false;
            if (isEnabled) {
                result = THelperGUI.Button(rect, TConst.GetSingleton().Image.OutGameGUI.ArtifactCommonBackground, false);
            } else {
                THelperGUI.Image(rect, TConst.GetSingleton().Image.OutGameGUI.ArtifactCommonBackground);
            }
            if (artifactInstanceOrNull != null) {
                TArtifactViewer.Draw(rect, artifactInstanceOrNull, displayHint);
            } else {
                // The placeholder is layered over the common background only when the slot holds
                // no artifact.
                THelperGUI.Image(rect, backgroundImage);
            }
            return result;
        }

        #endregion This
        protected override void OnGUI() {
            if (Draw(MyRect, m_ArtifactInstanceOrNull, IsEnabled, m_BackgroundImage, m_DisplayHint)) {
                // The action is called with no null check, so an enabled slot needs a non-null
                // action.
                m_ActionOnClick();
            }
        }

    }
}
