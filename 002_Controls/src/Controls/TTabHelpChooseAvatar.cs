/*
 * Fills the avatar-choice help tab with a bold title and two rows. Each row pairs the current
 * campaign's unlocked or locked avatar image with a translated explanation.
 */
using Controls;
using Loader;
using Message.Ressource;
using Player;
using UnityEngine;

namespace Controls
{
  public class TTabHelpChooseAvatar : TTabHelp
  {
    public TTabHelpChooseAvatar(Rect rect) : base(rect) { }

    public override void Fill()
    {
      AddControl(new TLabel(InGameGUI.THelperRect.SubRect(MyRect, 0f, 0f, 1f, 0.2f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Choose Avatar"), "BoldText"));
      // SubRectSquaredLeft puts the image in a left square and returns the rest through subRect
      // for the label that follows. The second row reuses subRect in the same way.
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(MyRect, 0f, 0.25f, 1f, 0.3f), out Rect subRect), Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).AvatarUnlocked));
      AddControl(new Controls.TLabel(subRect, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "AvatarUnlocked_Help"), "LeftAlignedText"));
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(MyRect, 0f, 0.65f, 1f, 0.3f), out subRect), Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).AvatarLocked));
      AddControl(new Controls.TLabel(subRect, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "AvatarLocked_Help"), "LeftAlignedText"));
    }
  }
}
