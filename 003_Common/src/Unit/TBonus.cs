/*
 * Defines bonuses that are applied to a unit, and the ODX-configured tree that offers bonuses and
 * skills by level. A TBonusAndSkillArray holds categories, each category holds types, and each
 * type lists its levels as TBonusOrSkill entries. Each entry wraps either a TBonus or a TSkill and
 * forwards name, doc and description requests to it. TBonusCharm applies a charm type that its ODX
 * constraint requires to be infinite.
 */
using System;

using Common;
using Common.Avatar;
using Common.Base;
using Common.Generic;

using Common.Interface;

using Common.Lib;
using Common.Server;
using Common.ODX;

namespace Common.Unit
{
  public abstract class TBonus : TSuper
  {
    /// <summary>
    /// Each concrete bonus defines what applying it does to the given unit.
    /// </summary>
    public abstract void ApplyBonus(TUnit unit);

    #region ODX

    [ODX]
    [ODXConstraintIsStringNotNull(Tip = "Name to Translate.")]
    public string NameToTranslate;

    [ODX]
    [ODXConstraintIsString(Tip = "Skill descriptipn to translate (optional).")]
    public string DescriptionToBeTranslated;

    /// <summary>
    /// Returns null unless a subclass overrides it.
    /// </summary>
    public virtual TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
    {
      return null;
    }

    public TInterfaceBuilder GetDescription(IGetI18NValue getI18NValue)
    {
      // A null, empty or whitespace-only description yields null rather than an empty builder;
      // otherwise the key is translated and wrapped as already-translated text.
      if (DescriptionToBeTranslated != null && DescriptionToBeTranslated.Trim() != "")
      {
        string desc = getI18NValue.GetI18NValue(true, DescriptionToBeTranslated);
        TInterfaceBuilder builder = new TInterfaceBuilderNotTranslatedText(desc, false);
        return builder;
      }
      else
        return null;
    }

    #endregion

  }

  #region TBonusCharm

  public class TBonusCharm : TBonus
  {
    [ODX]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Infinite charm.")]
    public TCharmType CharmType;

    /// <summary>
    /// Runs as an ODX constraint check. A charm type with any non-zero DurationInSeconds is
    /// rejected with an error message, and error is null on success. CharmType is dereferenced
    /// directly, so the not-null constraint on the field must hold first.
    /// </summary>
    [ODXConstraintMethod]
    public Boolean IsConstraintMultiOk(out String error)
    {
      if (CharmType.DurationInSeconds != 0)
      {
        error = "CharmType must be infinite";
        return false;
      }
      error = null;

      return true;
    }


    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
    {
      return CharmType.GetDoc(getI18NValue);
    }

    public override void ApplyBonus(TUnit unit)
    {
      // Launches the configured charm on the unit, passing the unit itself again as the last
      // argument.
      unit.LaunchCharm(CharmType, 0, true, unit);
    }

  }
  #endregion

  #region TBonusAndSkillArray
  public class TBonusAndSkillArray : TSuper
  {
    [ODX]
    [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Category list")]
    public TList<TBonusAndSkillCategory> CategoryList;

    #region Attribute: TotalLevel

    /// <summary>
    /// Recomputed on each read by counting every level entry across all categories and types. For
    /// example, types with 3, 2 and 4 levels give 9. A null CategoryList or TypeList throws.
    /// </summary>
    public int TotalLevel
    {
      get
      {
        int totalLevel = 0;

        for (int i = 0; i < CategoryList.Count; ++i)
        {
          TBonusAndSkillCategory skillCategory = CategoryList[i];
          for (int j = 0; j < skillCategory.TypeList.Count; ++j)
          {
            TBonusAndSkillType skillType = skillCategory.TypeList[j];
            totalLevel += skillType.LevelList.Count;
          }
        }
        return totalLevel;
      }
    }
    #endregion
  }
  #endregion

  #region TBonusAndSkillCategory
  public class TBonusAndSkillCategory : TSuper
  {
    [ODX]
    [ODXConstraintIsStringNotNull(Tip = "Category Name To Translate")]
    public string CategoryNameToTranslate;

    [ODX]
    [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Type list")]
    public TList<TBonusAndSkillType> TypeList;
  }
  #endregion

  #region TBonusAndSkillType
  public class TBonusAndSkillType : TSuper
  {
    [ODX]
    [ODXConstraintIsStringNotNull(Tip = "Type Name To Translate")]
    public string TypeNameToTranslate;

    [ODX]
    [ODXConstraintIsImage(Tip = "Type Icon")]
    public int TypeIcon;

    [ODX]
    [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Type list")]
    public TList<TBonusOrSkill> LevelList;
  }
  #endregion

  #region TBonusOrSkill
  /// <summary>
  /// GetBonus and GetSkill return null in the base class, and each subclass overrides only the one
  /// matching what it wraps.
  /// </summary>
  public abstract class TBonusOrSkill : TSuper
  {
    [ODX]
    [ODXConstraintIsImage(Tip = "Icon")]
    public int Icon;

    public abstract String GetName(IGetI18NValue getI18NValue, Boolean isArcadeMode);
    public abstract TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, Boolean isArcadeMode);
    public abstract TInterfaceBuilder GetDescription(IGetI18NValue getI18NValue);

    public virtual TBonus GetBonus()
    {
      return null;
    }

    public virtual TSkill GetSkill()
    {
      return null;
    }
  }

  public class TBonusOrSkill_Bonus : TBonusOrSkill
  {
    [ODX]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Bonus")]
    public TBonus Bonus;

    public override TBonus GetBonus()
    {
      return Bonus;
    }

    /// <summary>
    /// isArcadeMode is not used for bonuses; the name comes from translating the bonus's key.
    /// </summary>
    public override String GetName(IGetI18NValue getI18NValue, Boolean isArcadeMode)
    {
      return getI18NValue.GetI18NValue(true, Bonus.NameToTranslate);
    }

    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, Boolean isArcadeMode)
    {
      return Bonus.GetDoc(getI18NValue);
    }

    public override TInterfaceBuilder GetDescription(IGetI18NValue getI18NValue)
    {
      return Bonus.GetDescription(getI18NValue);
    }
  }

  public class TBonusOrSkill_Skill : TBonusOrSkill
  {
    [ODX]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Skill")]
    public TSkill Skill;

    public override TSkill GetSkill()
    {
      return Skill;
    }

    public override String GetName(IGetI18NValue getI18NValue, Boolean isArcadeMode)
    {
      return getI18NValue.GetI18NValue(true, Skill.NameToBeTranslated);
    }

    /// <summary>
    /// Unlike the bonus variant, this passes isArcadeMode on to the skill.
    /// </summary>
    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, Boolean isArcadeMode)
    {
      return Skill.GetDoc(getI18NValue, isArcadeMode);
    }

    public override TInterfaceBuilder GetDescription(IGetI18NValue getI18NValue)
    {
      return Skill.GetDescription(getI18NValue);
    }
  }

  #endregion
}
