/*
 * Modal dialog with a question, an optional price line, and yes and no buttons. Each button
 * reports its answer to the callback before closing.
 */
using System;

namespace Controls
{
    /// <summary>
    /// A dialog asking a yes/no question
    /// </summary>
    public class TYesNoDialog : TDialogModal
    {
        /// <summary>
        /// instantiate
        /// </summary>
        public TYesNoDialog(Player.TScene scene, string translatedQuestion, bool displayPrice, int price, bool isDiamond, string yesToTranslate, string noToTranslate, Action<bool> actionOnClose)
            : base(scene)
        {
            AddControl(new TLabel(InGameGUI.THelperRect.CreateRect(0.2f, 0.1f, 0.6f, 0.1f), translatedQuestion));
            if (displayPrice)
            {
                // The price line appears only when displayPrice is true; otherwise price and
                // isDiamond have no effect.
                AddControl(new TTextAndPrice(InGameGUI.THelperRect.CreateRect(0.3f, 0.2f, 0.4f, 0.1f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Price", I18NParameterList: new object[0]), price, isDiamond, false));
            }
            AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.CreateRect(0.25f, 0.35f, 0.2f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: yesToTranslate, I18NParameterList: new object[0]), delegate()
            {
                // The callback runs before Close, so it can open another dialog or read state
                // while this one is still shown.
                actionOnClose(true);
                Close();
            }));
            AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.CreateRect(0.55f, 0.35f, 0.2f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: noToTranslate, I18NParameterList: new object[0]), delegate()
            {
                actionOnClose(false);
                Close();
            }));
            Modal.CenterAllControl(true);
        }
    }
}
