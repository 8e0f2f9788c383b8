/*
 * Dialog that shows an interface-builder layout with one minimum line and normal-size text, then a
 * "Close" button, and centres all of its controls.
 */
using UnityEngine;
using Player;
using InGameGUI;
using Loader;
using Common.Interface;
using ConcreteInterfaceBuilder;
using TConcreteInterfaceBuilder = ConcreteInterfaceBuilder.TConcreteInterfaceBuilder;

namespace Controls
{
    public class TInterfaceBuilderDialog : TDialogModal
    {
        public TInterfaceBuilderDialog(TScene scene, TInterfaceBuilder interfaceBuilder, TConcreteInterfaceBuilder concreteInterfaceBuilder)
            : base(scene)
        {
            AddControl(new TConcreteInterfaceBuilderViewer(THelperRect.CreateRect(0.25f, 0.2f, 0.5f, 0.4f), concreteInterfaceBuilder, interfaceBuilder, 1, false));
            Modal.AddButtonClose(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.4f, 0.6f, 0.2f, 0.1f)), "Close");
            // Called after both controls are added, so both are included in the centring.
            Modal.CenterAllControl(true);
        }
    }
}
