/*
 * Builds the campaign help tab: a bold translated title in the top quarter, then the current
 * campaign's flag in a left-hand square with a translated prompt to select a mission beside it.
 */
using Controls;
using Loader;
using Message.Ressource;
using Player;
using UnityEngine;

namespace Control
{
  public class TTabHelpCampaignTab : TTabHelp
  {
    public TTabHelpCampaignTab(Rect rect)
      : base(rect)
    {

    }

    public override void Fill()
    {
      AddControl(new Controls.TLabel(InGameGUI.THelperRect.SubRect(MyRect, 0f, 0f, 1f, 0.25f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Campaign"), "BoldText"));
      Rect rectToWorkWith = InGameGUI.THelperRect.SubRect(MyRect, 0f, 0.25f, 1f, 0.75f);
      // SubRectSquaredLeft cuts a square from the left of rectToWorkWith for the flag and returns
      // the remaining area through subRect, which the next label then fills.
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(rectToWorkWith, out Rect subRect), Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).Flag));
      AddControl(new Controls.TLabel(subRect, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Select a Mission to Play")));
    }
  }
}
