/*
 * A modal dialog that holds a single tab page, centred on screen with a close button.
 */
namespace Controls
{
    using Player;
    using System.Runtime.CompilerServices;

    public class TTabDialog : TDialogModal
    {
        public TTabDialog(TScene scene, TTab tab) : base(scene)
        {
            base.AddControl(tab);
            base.Modal.CenterAllControl(true);
        }
    }
}
