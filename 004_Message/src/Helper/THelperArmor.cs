/*
 * Turns a TArmorSynthetic into display data. GetDoc builds a TInterfaceBuilder layout of 20x20
 * icons beside text. It makes three rows (melee, projectile and magic) when the armor depends on
 * the weapon, and one row otherwise. FillDynamicInfo records the same figures as TDynamicInfo
 * items keyed by TDynamicInfoKeyConst. The two methods share no state and can be called in either
 * order. They choose between percent and flat values differently: GetDoc goes by the values
 * themselves, while FillDynamicInfo goes by IsPercent and skips zeros.
 */
using System;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Common.Interface;

namespace Message.Helper {
public class THelperArmor {
    /// <summary>
    /// Each text passes through getI18NValue with its format string as the key and the number as
    /// the argument, and the result is wrapped in TInterfaceBuilderNotTranslatedText. With isSmall
    /// the text is bare, such as "40%" or "Invincible". Without it the text is labelled, such as
    /// "Armor Melee 40%".
    /// </summary>
    public static TInterfaceBuilder GetDoc(TArmorSynthetic armorSynthetic, IGetI18NValue getI18NValue, Boolean isSmall) {

      // For weapon-dependent armor, each of the three damage kinds gets its own icon and text.
      if(armorSynthetic.IsDependingOnWeapon) {
        var tmp_builderIconMelee = new TInterfaceBuilderImage();
        tmp_builderIconMelee.Image = TConst.GetSingleton().Image.Unit.ArmorMeleeIcon;
        tmp_builderIconMelee.Width = 20;
        tmp_builderIconMelee.Height = 20;
        var tmp_builderIconRange = new TInterfaceBuilderImage();
        tmp_builderIconRange.Image = TConst.GetSingleton().Image.Unit.ArmorProjectileIcon;
        tmp_builderIconRange.Width = 20;
        tmp_builderIconRange.Height = 20;
        var tmp_builderIconMagic = new TInterfaceBuilderImage();
        tmp_builderIconMagic.Image = TConst.GetSingleton().Image.Unit.ArmorAttackMagicIcon;
        tmp_builderIconMagic.Width = 20;
        tmp_builderIconMagic.Height = 20;

        TInterfaceBuilderNotTranslatedText tmp_builderTextMelee;
        TInterfaceBuilderNotTranslatedText tmp_builderTextRange;
        TInterfaceBuilderNotTranslatedText tmp_builderTextMagic;

        if(isSmall) {
          // In the small form, a positive percent wins over the flat value, and a percent of 100
          // or more shows "Invincible". For example, a melee percent of 40 gives "40%", and 120
          // gives "Invincible". A percent of 0 falls back to the flat DamageReductionMelee, so a
          // flat value of 5 shows "5".
          if(armorSynthetic.DamageReductionMeleePercent > 0) {
            if(armorSynthetic.DamageReductionMeleePercent >= 100) {
              tmp_builderTextMelee = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Invincible"), true);
            } else {
              tmp_builderTextMelee = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}%", armorSynthetic.DamageReductionMeleePercent), true);
            }
          } else {
            tmp_builderTextMelee = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}", armorSynthetic.DamageReductionMelee), true);
          }

          // Same rule as melee, applied to the projectile figures.
          if(armorSynthetic.DamageReductionProjectilePercent > 0) {
            if(armorSynthetic.DamageReductionProjectilePercent >= 100) {
              tmp_builderTextRange = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Invincible"), true);
            } else {
              tmp_builderTextRange = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}%", armorSynthetic.DamageReductionProjectilePercent), true);
            }
          } else {
            tmp_builderTextRange = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}", armorSynthetic.DamageReductionProjectile), true);
          }

          // Same rule again, applied to the magic figures.
          if(armorSynthetic.DamageReductionAttackMagicPercent > 0) {
            if(armorSynthetic.DamageReductionAttackMagicPercent >= 100) {
              tmp_builderTextMagic = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Invincible"), true);
            } else {
              tmp_builderTextMagic = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}%", armorSynthetic.DamageReductionAttackMagicPercent), true);
            }
          } else {
            tmp_builderTextMagic = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}", armorSynthetic.DamageReductionAttackMagic), true);
          }
        } else {  //Not small
          // The labelled form has no Invincible branch, so a percent of 100 shows as "Armor Melee
          // 100%". A percent of 0 or below falls back to the flat value.
          if(armorSynthetic.DamageReductionMeleePercent > 0) {
            tmp_builderTextMelee = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor Melee {0}%", armorSynthetic.DamageReductionMeleePercent), true);
          } else {
            tmp_builderTextMelee = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor Melee {0}", armorSynthetic.DamageReductionMelee), true);
          }

          if(armorSynthetic.DamageReductionProjectilePercent > 0) {
            tmp_builderTextRange = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor Range {0}%", armorSynthetic.DamageReductionProjectilePercent), true);
          } else {
            tmp_builderTextRange = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor Range {0}", armorSynthetic.DamageReductionProjectile), true);
          }

          if(armorSynthetic.DamageReductionAttackMagicPercent > 0) {
            tmp_builderTextMagic = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor Magic {0}%", armorSynthetic.DamageReductionAttackMagicPercent), true);
          } else {
            tmp_builderTextMagic = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor Magic {0}", armorSynthetic.DamageReductionAttackMagic), true);
          }
        }

        // EncapsulateInAGridVertical is called with two children, so the three rows are nested.
        // Melee is stacked over range first, and that pair is then stacked over magic.
        var tmp_builderLine1 = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(tmp_builderIconMelee, tmp_builderTextMelee);
        var tmp_builderLine2 = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(tmp_builderIconRange, tmp_builderTextRange);
        var tmp_builderLine3 = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(tmp_builderIconMagic, tmp_builderTextMagic);
        var tmp_builderLines = TInterfaceBuilderGrid.EncapsulateInAGridVertical(tmp_builderLine1, tmp_builderLine2);
        var tmp_builderResult = TInterfaceBuilderGrid.EncapsulateInAGridVertical(tmp_builderLines, tmp_builderLine3);
        return tmp_builderResult;
      } else { //Not armor that depends on weapon
        // Non-weapon armor uses only the melee figures, as the single armor value.
        var tmp_builderIconArmor = new TInterfaceBuilderImage();
        tmp_builderIconArmor.Image = TConst.GetSingleton().Image.Unit.ArmorIcon;
        tmp_builderIconArmor.Width = 20;
        tmp_builderIconArmor.Height = 20;
        TInterfaceBuilderNotTranslatedText tmp_builderTextArmor;

        if(isSmall) {
          // The order here is the reverse of the weapon case: a positive flat value wins over the
          // percent. With a flat value of 0, a percent of 100 or more gives "Invincible", and any
          // other percent is shown as is. For example, flat 0 and percent 0 shows "0%".
          if(armorSynthetic.DamageReductionMelee > 0) {
            tmp_builderTextArmor = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}", armorSynthetic.DamageReductionMelee), true);
          } else if(armorSynthetic.DamageReductionMeleePercent >= 100) {
            tmp_builderTextArmor = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Invincible"), true);
          } else {
            tmp_builderTextArmor = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0}%", armorSynthetic.DamageReductionMeleePercent), true);
          }
        } else {
          // Same choice as the small form, with an "Armor" label added to the two numeric texts.
          if(armorSynthetic.DamageReductionMelee > 0) {
            tmp_builderTextArmor = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor {0}", armorSynthetic.DamageReductionMelee), true);
          } else if(armorSynthetic.DamageReductionMeleePercent >= 100) {
            tmp_builderTextArmor = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Invincible"), true);
          } else {
            tmp_builderTextArmor = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Armor {0}%", armorSynthetic.DamageReductionMeleePercent), true);
          }
        }

        // The result is a single horizontal row, not nested in a vertical grid.
        var tmp_builderResult = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(tmp_builderIconArmor, tmp_builderTextArmor);
        return tmp_builderResult;
      }
    }

    /// <summary>
    /// The choice between percent and flat comes from IsPercent, not from the values. Each value
    /// equal to zero adds no item, so armor that is all zeros leaves dynamicInfo unchanged.
    /// </summary>
    public static void FillDynamicInfo(TArmorSynthetic armorSynthetic, TDynamicInfo dynamicInfo) {
      // Weapon-dependent armor adds up to three items, one per damage kind, under ArmorMelee,
      // ArmorProjectile and ArmorAttackMagic.
      if(armorSynthetic.IsDependingOnWeapon) {
        if(armorSynthetic.IsPercent) {
          if(armorSynthetic.DamageReductionMeleePercent != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.ArmorMelee, new TDynamicInfoItemValuePercent((double)armorSynthetic.DamageReductionMeleePercent));
          }
          if(armorSynthetic.DamageReductionProjectilePercent != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.ArmorProjectile, new TDynamicInfoItemValuePercent((double)armorSynthetic.DamageReductionProjectilePercent));
          }
          if(armorSynthetic.DamageReductionAttackMagicPercent != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.ArmorAttackMagic, new TDynamicInfoItemValuePercent((double)armorSynthetic.DamageReductionAttackMagicPercent));
          }
        } else {
          // Flat values use TDynamicInfoItemValue rather than the percent item type, under the
          // same three keys.
          if(armorSynthetic.DamageReductionMelee != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.ArmorMelee, new TDynamicInfoItemValue((double)armorSynthetic.DamageReductionMelee));
          }
          if(armorSynthetic.DamageReductionProjectile != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.ArmorProjectile, new TDynamicInfoItemValue((double)armorSynthetic.DamageReductionProjectile));
          }
          if(armorSynthetic.DamageReductionAttackMagic != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.ArmorAttackMagic, new TDynamicInfoItemValue((double)armorSynthetic.DamageReductionAttackMagic));
          }
        }
      } else {
        // Non-weapon armor adds at most one item, under the Armor key, taken from the melee
        // figures only.
        if(armorSynthetic.IsPercent) {
          if(armorSynthetic.DamageReductionMeleePercent != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.Armor, new TDynamicInfoItemValuePercent((double)armorSynthetic.DamageReductionMeleePercent));
          }
        } else {
          if(armorSynthetic.DamageReductionMelee != 0) {
            dynamicInfo.AddItem(TDynamicInfoKeyConst.Armor, new TDynamicInfoItemValue((double)armorSynthetic.DamageReductionMelee));
          }
        }
      }
    }
  }
}
