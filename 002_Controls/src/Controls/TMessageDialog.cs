/*
 * Dialog showing a message label and, when closing is allowed, a translated "Close" button that
 * calls Close.
 */
using System;
using Player;
using Loader;
using InGameGUI;

namespace Controls
{
    public class TMessageDialog : TDialogModal
    {
        public TMessageDialog(TScene scene, String message, Boolean canClose)
            : base(scene)
        {
            AddControl(new TLabel(THelperRect.CreateRect(0.25f, 0.25f, 0.5f, 0.3f), message));
            if (canClose)
            {
                AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.35f, 0.55f, 0.3f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close"), Close));
            }
            // Centring is done after the optional button is added. The canClose flag is passed on,
            // matching whether that button exists.
            Modal.CenterAllControl(canClose);
        }
    }
}
