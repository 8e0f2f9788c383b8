/*
 * Base for full-window dialogs. Constructing one creates a TModal bound to this object and pushes
 * it onto the scene at once, so the dialog is on screen as soon as it exists. Derived constructors
 * run after the push and fill the modal through AddControl. The dialog's own OnGUI draws nothing,
 * and Close pops the modal from its scene.
 */
using System;
using Player;
using Common.Geom;
using Client.Particle;
using Message.Ressource;
using Message;
using InGameGUI;
using UnityEngine;
using Player.Avatar;
using Loader;

namespace Controls
{
    public abstract class TDialogModal : TControl
    {
        protected readonly TModal Modal;

        public TDialogModal(TScene scene)
            : base(THelperRect.FullWindow)
        {
            this.Modal = new TModal(scene, false, this);
            // The push happens in the base constructor, before any derived constructor adds its
            // controls.
            scene.PushModal(this.Modal);
        }

        public TDialogModal(TScene scene, EQuantityStyle goldQuantityStyle, EQuantityStyle diamondQuantityStyle, Boolean addSoundOnOff, Boolean addQuitInGame, TAvatarContainer avatarContainerOrNull)
            : base(THelperRect.FullWindow)
        {
            this.Modal = new TModal(scene, goldQuantityStyle, diamondQuantityStyle, addSoundOnOff, addQuitInGame, avatarContainerOrNull, this);
            scene.PushModal(this.Modal);
        }

        protected void AddControl(TControl control)
        {
            this.Modal.AddControl(control);
        }

        protected void RemoveControl(TControl control)
        {
            this.Modal.RemoveControl(control);
        }

        protected override void OnGUI()
        {

        }

        /// <summary>
        /// Empty hook that derived dialogs may override.
        /// </summary>
        internal virtual void OnClose()
        {
        }

        public void Close()
        {
            this.Modal.Scene.PopModal(this.Modal);
        }
    }
}
