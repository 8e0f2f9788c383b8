/*
 * Fills the avatar help tab: a bold title in the top tenth, then six rows, each explaining what
 * one characteristic gains per level. Fill divides the rest into a one-column, six-row grid, and
 * DrawLine places an icon and two labels in each row. The mana and damage rows take their icon and
 * name from the avatar container given to the constructor. The other rows use shared constant
 * images.
 */
using Control;
using Loader;
using Message.Ressource;
using Player;
using UnityEngine;

namespace Controls
{
  public class TTabHelpAvatarTab : TTabHelp
  {
    /// <summary>
    /// Supplies the mana and damage icons and names; Fill is its only reader.
    /// </summary>
    private Player.Avatar.TAvatarContainer m_AvatarContainer;


    #region METHODS
    public TTabHelpAvatarTab(Rect rect, Player.Avatar.TAvatarContainer avatarContainer)
      : base(rect)
    {
      m_AvatarContainer = avatarContainer;
    }

    
    public override void Fill()
    {
      AddControl(new TLabel(InGameGUI.THelperRect.SubRect(MyRect, 0f, 0f, 1f, 0.1f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Avatar"), "BoldText"));
      Rect rectToWorkWith = InGameGUI.THelperRect.SubRect(MyRect, 0f, 0.1f, 1f, 0.9f);
      // The percentage is cast to int so the hint shows a whole number.
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 6, 0.01f, 0, 0), Message.Ressource.TConst.GetSingleton().Image.Unit.PVIcon, "Life", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% more Life Points per Level.", new object[]
      {
        (int)Common.Avatar.TCaracteristics.BONUS_ENDURANCE_PERCENT_PV
      }));
      // The mana name is translated twice: once for the {1} slot in the hint and again as the row
      // title inside DrawLine.
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 6, 0.01f, 0, 1), m_AvatarContainer.GetAvatarStaticInfo().ManaIcon, m_AvatarContainer.GetAvatarStaticInfo().ManaName, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% more {1} per Level.", new object[]
      {
        (int)Common.Avatar.TCaracteristics.BONUS_MANA_PERCENT_MANA, 
        Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_AvatarContainer.GetAvatarStaticInfo().ManaName)
      }));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 6, 0.01f, 0, 2), Message.Ressource.TConst.GetSingleton().Image.Unit.AgilityIcon, "Dexterity", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% less chances to be hit per Level over opponent's Level (base is {1}%).", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_INJURE_PERCENT, 
        Common.Avatar.TCaracteristics.BASE_INJURE_PERCENT
      }));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 6, 0.01f, 0, 3), m_AvatarContainer.GetAvatarStaticInfo().DamageIcon, m_AvatarContainer.GetAvatarStaticInfo().DamageName, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} more damage point per Level.", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_DAMAGE
      }));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 6, 0.01f, 0, 4), Message.Ressource.TConst.GetSingleton().Image.Unit.LuckIcon, "Luck", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% more Gold found per Level.", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_GOLD_PERCENT
      }));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 6, 0.01f, 0, 5), Message.Ressource.TConst.GetSingleton().Image.Unit.WisdomIcon, "Wisdom", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% more XP won per Level.", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_XP_PERCENT
      }));
    }

    /// <summary>
    /// Both labels are placed inside subRect, the area left after the icon square. The name takes
    /// 10% to 50% of its height and the first 40% of its width. The hint fills the lower half,
    /// starting 20% across.
    /// </summary>
    private void DrawLine(UnityEngine.Rect lineRect, int icon, string nameToTranslate, string translatedHint)
    {
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(lineRect, 0f, 0f, 1f, 1f), out Rect subRect), icon));
      AddControl(new Controls.TLabel(InGameGUI.THelperRect.SubRect(subRect, 0f, 0.1f, 0.4f, 0.4f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, nameToTranslate), "LeftAlignedText"));
      AddControl(new TLabel(InGameGUI.THelperRect.SubRect(subRect, 0.2f, 0.5f, 0.8f, 0.5f), translatedHint, "SmallText"));
    }
    #endregion
  }
}
