/*
 * Defines two modal dialogs. One introduces the campaign's random unit with its icon, translated
 * name and a fixed help text. The other shows map intro text in a scroll view. Both end with a
 * Close button and then center their controls.
 */
using Common.CommandProtocol;
using Common.Unit;
using Controls.Help;
using Loader;
using Message.Ressource;
using Player;

namespace Controls
{
  public class TFirstChickenDialog : TDialogModal
  {
    public TFirstChickenDialog(TScene scene)
      : base(scene)
    {
      var myRect = InGameGUI.THelperRect.CreateRect(0.3f, 0.3f, 0.5f, 0.6f);

      // A RandomUnit of 0 means none is set. In that case, and when the unit type lookup returns
      // null, the dialog holds only the Close button.
      if (TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).RandomUnit != 0)
      {
        var templateCache = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).RandomUnit, null);
        if (templateCache != null)
        {
          AddControl(new TImageViewer(InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(myRect, 0f, 0f, 0.4f, 0.3f)), templateCache.UnitTemplateData.GetIconImageVer(null, TLoaderSingleton.GetSingleton().RessourceLoader)));
          AddControl(new TLabel(InGameGUI.THelperRect.SubRect(myRect, 0.3f, 0f, 0.7f, 0.2f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(templateCache.I18NKey), "BoldText"));
          AddControl(new TLabel(InGameGUI.THelperRect.SubRect(myRect, 0.1f, 0.3f, 0.8f, 0.5f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "FirstChicken_Dialog")));
        }
      }
      // The Close button is added whatever happened above, so the dialog can always be dismissed.
      // Centering comes last so it covers every control.
      Modal.AddButtonClose(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(myRect, 0.3f, 0.85f, 0.4f, 0.15f)), "Close");
      Modal.CenterAllControl(true);
    }
  }

  public class TMapIntroDialog : TDialogModal
  {
    public TMapIntroDialog(TScene scene, string introText)
      : base(scene)
    {

      var scrollView = new TScrollViewText(InGameGUI.THelperRect.CreateRect(0.25f, 0.15f, 0.5f, 0.3f));
      scrollView.SetText(introText, "LeftAlignedText");
      AddControl(scrollView);
      Modal.AddButtonClose(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.CreateRect(0.4f, 0.5f, 0.2f, 0.1f)), "Close");
      Modal.CenterAllControl(true);
    }
  }
}
