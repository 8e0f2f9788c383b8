/*
 * Fills a help tab that explains combat statistics as nine rows, each with an icon, a translated
 * stat name and a smaller translated hint. Fill splits the whole tab into a one-column, nine-row
 * grid and passes each cell to one of two DrawLine overloads, which add the controls through
 * AddControl. Most icons come from the shared constant image set. The damage-per-level row takes
 * its icon and name from the avatar container given to the constructor, so that container has to
 * be available before Fill runs. Hints that quote numbers are formatted from the TCaracteristics
 * bonus constants.
 */
using Control;
using Loader;
using System;
using UnityEngine;

namespace Controls.Help
{
  class TTabHelpAvatarCombat : TTabHelp
  {
    /// <summary>
    /// Supplies the avatar-specific damage icon and damage name for the row at index 6; Fill is its
    /// only reader.
    /// </summary>
    private Player.Avatar.TAvatarContainer m_AvatarContainer;


    #region METHODS
    public TTabHelpAvatarCombat(Rect rect, Player.Avatar.TAvatarContainer avatarContainer)
      : base(rect)
    {
      m_AvatarContainer = avatarContainer;
    }

    public override void Fill()
    {
      // A sub rect with fractions 0, 0, 1, 1 keeps the whole tab, so the grid has no title band
      // above it.
      Rect rectToWorkWith = InGameGUI.THelperRect.SubRect(MyRect, 0f, 0f, 1f, 1f);
      // Each GridRect call asks for one column and nine rows with a 0.01 gap and picks row 0 to 8.
      // Adding or removing a row means changing the count 9 in every call.
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 0), Message.Ressource.TConst.GetSingleton().Image.Unit.IconMelee, Message.Ressource.TConst.GetSingleton().Image.Unit.IconProjectile, Message.Ressource.TConst.GetSingleton().Image.Unit.IconAttackMagic, "Damage", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Damage applied to enemy, before armor.", new object[0]));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 1), Message.Ressource.TConst.GetSingleton().Image.Unit.CriticalDamageIcon, "Critical Damage", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Damages are multiplied by 3 on critical shots.", new object[0]));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 2), Message.Ressource.TConst.GetSingleton().Image.Unit.ArmorMeleeIcon, "Armor Melee", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Armor against melee attacks.", new object[0]));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 3), Message.Ressource.TConst.GetSingleton().Image.Unit.ArmorProjectileIcon, "Armor Range", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Armor against range attacks.", new object[0]));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 4), Message.Ressource.TConst.GetSingleton().Image.Unit.ArmorAttackMagicIcon, "Armor Magic", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Armor against magic attacks.", new object[0]));
      // The hint has two placeholders: {0} receives BONUS_INJURE_PERCENT and {1} receives
      // BASE_INJURE_PERCENT, in that array order.
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 5), Message.Ressource.TConst.GetSingleton().Image.Unit.AgilityIcon, "Dexterity", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% less chances to be hit per Level over opponent's Level (base is {1}%).", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_INJURE_PERCENT, 
        Common.Avatar.TCaracteristics.BASE_INJURE_PERCENT
      }));
      // The row name comes from the avatar data rather than a fixed string, and DrawLine still
      // passes it through the translation lookup.
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 6), m_AvatarContainer.GetAvatarStaticInfo().DamageIcon, m_AvatarContainer.GetAvatarStaticInfo().DamageName, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} more damage point per Level.", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_DAMAGE
      }));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 7), Message.Ressource.TConst.GetSingleton().Image.Unit.LuckIcon, "Luck", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% more Gold found per Level.", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_GOLD_PERCENT
      }));
      DrawLine(InGameGUI.THelperRect.GridRect(rectToWorkWith, 1, 9, 0.01f, 0, 8), Message.Ressource.TConst.GetSingleton().Image.Unit.WisdomIcon, "Wisdom", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}% more XP won per Level.", new object[]
      {
        Common.Avatar.TCaracteristics.BONUS_XP_PERCENT
      }));
    }

    /// <summary>
    /// Lays out one row. The icon goes in a left square, and the name label spans 20% to 45% of the
    /// row width. The hint sits in the lower half of the last 55%. nameToTranslate is looked up
    /// here, while translatedHint is shown exactly as given.
    /// </summary>
    private void DrawLine(UnityEngine.Rect lineRect, int icon, string nameToTranslate, string translatedHint)
    {
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(lineRect, 0f, 0f, 1f, 1f), out Rect subRect), icon));
      AddControl(new Controls.TLabel(InGameGUI.THelperRect.SubRect(lineRect, 0.2f, 0f, 0.25f, 1f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, nameToTranslate), "LeftAlignedText"));
      AddControl(new TLabel(InGameGUI.THelperRect.SubRect(lineRect, 0.45f, 0.5f, 0.55f, 0.5f), translatedHint, "SmallText"));
    }
    /// <summary>
    /// Three-icon variant used for the damage row. Each SubRectSquaredLeft call takes a square from
    /// the left of what is left over and hands the rest back through subRect, which lines the
    /// melee, projectile and magic icons up side by side. The labels use the same fixed fractions
    /// of lineRect as the single-icon version.
    /// </summary>
    private void DrawLine(UnityEngine.Rect lineRect, int icon, int icon2, int icon3, string nameToTranslate, string translatedHint)
    {
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(lineRect, 0f, 0f, 1f, 1f), out Rect subRect), icon));
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(subRect, out subRect), icon2));
      AddControl(new Controls.TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(subRect, out subRect), icon3));
      AddControl(new Controls.TLabel(InGameGUI.THelperRect.SubRect(lineRect, 0.2f, 0f, 0.25f, 1f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, nameToTranslate), "LeftAlignedText"));
      AddControl(new TLabel(InGameGUI.THelperRect.SubRect(lineRect, 0.45f, 0.5f, 0.55f, 0.5f), translatedHint, "SmallText"));
    }
    #endregion
  }
}
