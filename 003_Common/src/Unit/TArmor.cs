/*
 * Models armor as flat and percentage damage reductions for three weapon categories: melee,
 * projectile and attack magic. TArmor subclasses produce a TArmorSynthetic value through
 * CreateArmorSynthetic. TArmorSum merges two armors by adding every field, so armors can be
 * stacked into a tree whose synthetic value is the sum of its leaves. ReduceDamage applies the
 * flat part first and then the percentage, and never lets a reduced positive hit drop below 1. It
 * uses the melee values when no weapon is given or when all categories agree.
 */
using System;

using Common.Avatar;
using Common.Base;
using Common.Generic;
using Common.Interface;

namespace Common.Unit
{
  public abstract class TArmor : TSuper
  {
    public abstract TArmorSynthetic CreateArmorSynthetic();
  }

  /// <summary>
  /// A value type, so assignments and Merge work on copies, and a default instance reduces nothing.
  /// </summary>
  public struct TArmorSynthetic
  {
    /// <summary>
    /// Static and shared by every instance; it must be assigned before GetDoc is called, as GetDoc
    /// invokes it directly.
    /// </summary>
    public static Func<TArmorSynthetic, IGetI18NValue, bool, TInterfaceBuilder> m_FuncGetInterfaceBuilder;

    public TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, bool isSmall)
    {
      return m_FuncGetInterfaceBuilder(this, getI18NValue, isSmall);
    }

    public int DamageReductionMelee;
    public int DamageReductionProjectile;
    public int DamageReductionAttackMagic;
    public int DamageReductionMeleePercent;
    public int DamageReductionProjectilePercent;
    public int DamageReductionAttackMagicPercent;

    /// <summary>
    /// True when projectile or attack magic differs from melee in its flat or percent value; when
    /// false, the melee values stand for all three categories.
    /// </summary>
    public bool IsDependingOnWeapon { get { return DamageReductionMelee != DamageReductionProjectile || DamageReductionMelee != DamageReductionAttackMagic || DamageReductionMeleePercent != DamageReductionProjectilePercent || DamageReductionMeleePercent != DamageReductionAttackMagicPercent; } }
    /// <summary>
    /// True when any percent field is non-zero. ReduceDamage does not read it.
    /// </summary>
    public bool IsPercent { get { return DamageReductionMeleePercent != 0 || DamageReductionProjectilePercent != 0 || DamageReductionAttackMagicPercent != 0; } }

    /// <summary>
    /// Sets only the flat fields; the percent fields stay 0, so both IsPercent and
    /// IsDependingOnWeapon are false.
    /// </summary>
    public static TArmorSynthetic CreateConst(int damageReduction)
    {
      TArmorSynthetic newArmor = new TArmorSynthetic();
      newArmor.DamageReductionMelee = damageReduction;
      newArmor.DamageReductionProjectile = damageReduction;
      newArmor.DamageReductionAttackMagic = damageReduction;
      return newArmor;
    }
    public static TArmorSynthetic CreateConstPercent(int damageReductionPercent)
    {
      TArmorSynthetic newArmor = new TArmorSynthetic();
      newArmor.DamageReductionMeleePercent = damageReductionPercent;
      newArmor.DamageReductionProjectilePercent = damageReductionPercent;
      newArmor.DamageReductionAttackMagicPercent = damageReductionPercent;
      return newArmor;
    }

    public static TArmorSynthetic CreateWeaponDependant(int damageReductionMelee, int damageReductionProjectile, int damageReductionAttackMagic, int damageReductionMeleePercent, int damageReductionProjectilePercent, int damageReductionAttackMagicPercent)
    {
      TArmorSynthetic newArmor = new TArmorSynthetic();
      newArmor.DamageReductionMelee = damageReductionMelee;
      newArmor.DamageReductionProjectile = damageReductionProjectile;
      newArmor.DamageReductionAttackMagic = damageReductionAttackMagic;
      newArmor.DamageReductionMeleePercent = damageReductionMeleePercent;
      newArmor.DamageReductionProjectilePercent = damageReductionProjectilePercent;
      newArmor.DamageReductionAttackMagicPercent = damageReductionAttackMagicPercent;
      return newArmor;
    }
    

    public int ReduceDamage(int damage, TWeapon weaponOrNull)
    {
      // Zero or negative damage is returned unchanged, so the floor of 1 applies only to a
      // positive hit.
      if (damage > 0)
      {
        if (weaponOrNull != null && IsDependingOnWeapon)
        {
          // A weapon with no category set falls back to its calculated default category.
          TWeaponXPCategory weaponXPCategory = weaponOrNull.XPCategory;
          if (weaponXPCategory == null)
            weaponXPCategory = weaponOrNull.CalculateDefaultXPCategory();

          if (weaponXPCategory.IsMelee)
          {
            if (DamageReductionMelee > 0)
            {
              // A flat reduction equal to or above the damage leaves 1, not 0: damage 4 against a
              // reduction of 4 or 9 gives 1.
              if (DamageReductionMelee < damage)
                damage -= DamageReductionMelee;
              else
                damage = 1;
            }
            if (DamageReductionMeleePercent > 0)
            {
              // Integer division truncates: damage 10 with flat 3 and percent 25 gives 10-3=7,
              // then 7*75/100=5. A percent of 100 or more gives 0 or less, which the floor raises
              // to 1.
              damage = damage * (100 - DamageReductionMeleePercent) / 100;
              if (damage < 1)
                damage = 1;
            }
            return damage;
          }
          else if (weaponXPCategory.IsProjectile)
          {
            if (DamageReductionProjectile > 0)
            {
              if (DamageReductionProjectile < damage)
                damage -= DamageReductionProjectile;
              else
                damage = 1;
            }
            if (DamageReductionProjectilePercent > 0)
            {
              damage = damage * (100 - DamageReductionProjectilePercent) / 100;
              if (damage < 1)
                damage = 1;
            }
            return damage;
          }
          else if (weaponXPCategory.IsAttackMagic)
          {
            if (DamageReductionAttackMagic > 0)
            {
              if (DamageReductionAttackMagic < damage)
                damage -= DamageReductionAttackMagic;
              else
                damage = 1;
            }
            if (DamageReductionAttackMagicPercent > 0)
            {
              damage = damage * (100 - DamageReductionAttackMagicPercent) / 100;
              if (damage < 1)
                damage = 1;
            }
            return damage;
          }
          else
          {
            // A category that is none of the three takes the full damage.
            return damage;
          }
        }
        else
        {
          // With no weapon, or with armor that is equal across categories, the melee values apply
          // whatever the weapon.
          if (DamageReductionMelee > 0)
          {
            if (DamageReductionMelee < damage)
              damage -= DamageReductionMelee;
            else
              damage = 1;
          }
          if (DamageReductionMeleePercent > 0)
          {
            damage = damage * (100 - DamageReductionMeleePercent) / 100;
            if (damage < 1)
              damage = 1;
          }
          return damage;
        }
      }
      return damage;
    }

    public static TArmorSynthetic Merge(TArmorSynthetic armorSynthetic1, TArmorSynthetic armorSynthetic2)
    {
      // The struct copy leaves armorSynthetic1 untouched. Percentages add linearly, so 30 and 30
      // merge to 60, not 51. A sum above 100 makes ReduceDamage give 1 for every positive hit.
      TArmorSynthetic result = armorSynthetic1;
      result.DamageReductionMelee += armorSynthetic2.DamageReductionMelee;
      result.DamageReductionProjectile += armorSynthetic2.DamageReductionProjectile;
      result.DamageReductionAttackMagic += armorSynthetic2.DamageReductionAttackMagic;
      result.DamageReductionMeleePercent += armorSynthetic2.DamageReductionMeleePercent;
      result.DamageReductionProjectilePercent += armorSynthetic2.DamageReductionProjectilePercent;
      result.DamageReductionAttackMagicPercent += armorSynthetic2.DamageReductionAttackMagicPercent;
      return result;
    }

    public string GetDebugString()
    {
      // For CreateConst(5) this gives "Melee -5-0%,Projectile -5-0%,AttackMagic -5-0%".
      return "Melee -" + DamageReductionMelee + "-" + DamageReductionMeleePercent + "%,Projectile -" + DamageReductionProjectile + "-" + DamageReductionProjectilePercent + "%,AttackMagic -" + DamageReductionAttackMagic + "-" + DamageReductionAttackMagicPercent + "%";
    }
  }

  public class TArmorSum : TArmor
  {
    TArmor m_Armor1;
    TArmor m_Armor2;

    public TArmorSum(TArmor armor1, TArmor armor2)
    {
      m_Armor1 = armor1;
      m_Armor2 = armor2;
    }

    /// <summary>
    /// Both child armors are asked again on each call, so later changes in either show up in the
    /// result; neither may be null.
    /// </summary>
    public override TArmorSynthetic CreateArmorSynthetic()
    {
      TArmorSynthetic armorSynthetic1 = m_Armor1.CreateArmorSynthetic();
      TArmorSynthetic armorSynthetic2 = m_Armor2.CreateArmorSynthetic();
      return TArmorSynthetic.Merge(armorSynthetic1, armorSynthetic2);
    }
  }

}
