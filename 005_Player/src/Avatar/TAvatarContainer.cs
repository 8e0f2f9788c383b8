/*
 * Wraps one avatar held either as a live TUnit, through a TKillableRef, or as a stored
 * Common.Avatar.TAvatar record, and gives callers the same reads and writes for both. Each
 * accessor checks the unit reference first; a container built from a unit reports defaults once
 * the unit is gone, and only a container built from a record reads the record. Writes to a unit go
 * out as AI property commands and are also applied under the world's writer lock. Writes to a
 * record change it locally and, for persistent avatars, send an asynchronous storage message.
 */
using System;
using Common.Helper;
using Common.Unit;
using Common.World;
using Message.Avatar;
using Client.Loader;
using Common.Protocol;
using UnitTemplate.Common;
using Player.Helper;

namespace Player.Avatar
{
  public class TAvatarContainer : TSuper, IOnUnitTypeLoaded, IOnMessageReceived
  {
    /// <summary>
    /// Set only by the TUnit constructor, which leaves m_AvatarOrNull null, so a unit-backed
    /// container never falls back to a record.
    /// </summary>
    private TKillableRef<TUnit> m_AvatarUnitRef;
    /// <summary>
    /// Set only by the TAvatar constructor; the parameterless constructor leaves both fields null,
    /// so the properties and Get methods return false, 0, null or TImageConst.Transparent.
    /// </summary>
    private Common.Avatar.TAvatar m_AvatarOrNull;

    /// <summary>
    /// Stored by EnsureUnitTypeIsLoaded and invoked by OnUnitTypeLoaded; each
    /// EnsureUnitTypeIsLoaded call replaces it.
    /// </summary>
    private Action<int> m_OnUnitTypeLoaded;

    //---------------------------------------------------------------------------
    public TAvatarContainer()
    {
    }

    //---------------------------------------------------------------------------
    public TAvatarContainer(Common.Avatar.TAvatar avatar)
    {
      m_AvatarOrNull = avatar;
    }

    //---------------------------------------------------------------------------
    public TAvatarContainer(TUnit avatarUnit)
    {
      m_AvatarUnitRef = new TKillableRef<TUnit>();
      m_AvatarUnitRef.Set(avatarUnit);
    }

    //---------------------------------------------------------------------------------------------
    public bool IsPersistent
    {
      get
      {
        // A unit is persistent only while it is alive, has a non-zero avatar id and is not a test
        // avatar; a record needs only a non-zero Id. The record paths of SetEquipment and
        // SetCaracteristics use this to decide whether to save.
        if(m_AvatarUnitRef != null)
        {
          return m_AvatarUnitRef.Get() != null && THelperAvatar.GetAvatarId(m_AvatarUnitRef.Get()) != 0 && !THelperAvatar.IsTest(m_AvatarUnitRef.Get());
        }
        return m_AvatarOrNull != null && m_AvatarOrNull.Id != 0;
      }
    }

    //-------------------------------------------------------------------------------
    public int IdOrZero { get
      {
        if(m_AvatarUnitRef != null)
        {
          if(m_AvatarUnitRef.Get() != null)
            return THelperAvatar.GetAvatarId(m_AvatarUnitRef.Get());
          else
            return 0;
        }
        if(m_AvatarOrNull != null)
        {
          return m_AvatarOrNull.Id;
        }
        return 0;
      }
    }

    //-------------------------------------------------------------------------------
    public Common.Avatar.TEquipment Equipment { get
      {
        if(m_AvatarUnitRef != null)
        {
          if(m_AvatarUnitRef.Get() != null)
            return THelperAvatar.GetEquipment(m_AvatarUnitRef.Get());
          else
            return null;
        }
        if(m_AvatarOrNull != null)
        {
          return m_AvatarOrNull.Equipment;
        }
        return null;
      }
    }

    //-------------------------------------------------------------------------------
    public Common.Avatar.TCaracteristics Caracteristics { get
      {
        if (m_AvatarUnitRef != null)
        {
          if (m_AvatarUnitRef.Get() != null)
            return THelperAvatar.GetCaracteristics(m_AvatarUnitRef.Get());
          else
            return null;
        }
        if (m_AvatarOrNull != null)
        {
          return m_AvatarOrNull.Caracteristics;
        }
        return null;
      }
    }

    //-------------------------------------------------------------------------------
    public int Gold { get {
        // Reads through Equipment, so it follows the same unit-then-record choice and gives 0 when
        // no equipment is available.
        var equipment = Equipment;
        if(equipment != null)
          return equipment.Gold;
        return 0;
      }
    }
    //-------------------------------------------------------------------------------
    public int Level { get
      {
        if (m_AvatarUnitRef != null)
        {
          if (m_AvatarUnitRef.Get() != null)
            return THelperAvatar.GetLevel(m_AvatarUnitRef.Get());
          else
            return 0;
        }
        if (m_AvatarOrNull != null)
        {
          return m_AvatarOrNull.Level;
        }
        return 0;
      }
    }

    //-------------------------------------------------------------------------------
    public int TotalSkillLevelPossible(Message.Interface.IRessourceLoader ressourceLoader)
    {
      // Both branches read the TBonusAndSkillArray that IsAvatar fills through its out parameter;
      // a live unit uses its own UnitType, and only a record needs ressourceLoader to resolve
      // AvatarStaticInfo.IdUnitTypeVer.
      if (m_AvatarUnitRef != null)
      {
        if (m_AvatarUnitRef.Get() != null)
        {
          var unitType = m_AvatarUnitRef.Get().UnitType;
          TBonusAndSkillArray bonusOrSkill;
          unitType.IsAvatar(out bonusOrSkill);
          return bonusOrSkill.TotalLevel;
        }
      }
      if (m_AvatarOrNull != null)
      {
        var unitType = ressourceLoader.GetUnitType(m_AvatarOrNull.AvatarStaticInfo.IdUnitTypeVer);
        TBonusAndSkillArray bonusOrSkill;
        unitType.IsAvatar(out bonusOrSkill);
        return bonusOrSkill.TotalLevel;
      }
      return 0;
    }
    //-------------------------------------------------------------------------------
    public void Heal()
    {
      // Restores PV and mana to their maxima with two TCommandSetPropertyInt requests; each finds
      // its property type through the helper's out parameter and sends its position in the unit
      // type's PropertyList as PropertyIndice. A record-backed container is left unchanged.
      if (m_AvatarUnitRef != null)
      {
        if (m_AvatarUnitRef.Get() != null)
        {
          {
            TPropertyTypeInt propertyTypeInt;
            THelperPV.GetPV(m_AvatarUnitRef.Get(), out propertyTypeInt);
            var CommandSetPropertyInt = new Common.CommandProtocol.TCommandSetPropertyInt();
            CommandSetPropertyInt.UnitId = m_AvatarUnitRef.Get().Id;
            CommandSetPropertyInt.TargetInt = THelperPV.GetPVMax(m_AvatarUnitRef.Get());
            CommandSetPropertyInt.PropertyIndice = m_AvatarUnitRef.Get().UnitType.PropertyList.IndexOf(propertyTypeInt);
            m_AvatarUnitRef.Get().UnitClientData.SendAIRequest(CommandSetPropertyInt);
          }

          {
            TPropertyTypeInt propertyTypeInt;
            THelperMana.GetMana(m_AvatarUnitRef.Get(), out propertyTypeInt);
            var CommandSetPropertyInt = new Common.CommandProtocol.TCommandSetPropertyInt();
            CommandSetPropertyInt.UnitId = m_AvatarUnitRef.Get().Id;
            CommandSetPropertyInt.TargetInt = THelperMana.GetManaMax(m_AvatarUnitRef.Get());
            CommandSetPropertyInt.PropertyIndice = m_AvatarUnitRef.Get().UnitType.PropertyList.IndexOf(propertyTypeInt);
            m_AvatarUnitRef.Get().UnitClientData.SendAIRequest(CommandSetPropertyInt);
          }
        }
      }
    }

    //-------------------------------------------------------------------------------
    public void SetEquipment(Common.Avatar.TEquipment newEquipment)
    {
      // Uses this as the reply target, and this container's OnMessageReceived ignores the storage
      // answer.
      SetEquipment(newEquipment, this);
    }

    //-------------------------------------------------------------------------------
    public void SetEquipment(Common.Avatar.TEquipment newEquipment, IOnMessageReceived onMessageReceivedOrNull)
    {
      // A unit gets the change twice: as an AI request addressed by property index, and as a
      // direct write done inside the world's writer lock.
      if(m_AvatarUnitRef != null)
      {
        if(m_AvatarUnitRef.Get() != null)
        {
          {
            TPropertyType propertyType2;
            THelperAvatar.GetEquipment(m_AvatarUnitRef.Get(), out propertyType2);
            var CommandSetPropertyObject = new Common.CommandProtocol.TCommandSetPropertyObject();
            CommandSetPropertyObject.UnitId = m_AvatarUnitRef.Get().Id;
            CommandSetPropertyObject.TargetObject = newEquipment;
            // Only the equipment command sets LaunchThinkAfter; the caracteristics command leaves
            // it unset.
            CommandSetPropertyObject.LaunchThinkAfter = true; // Pour les artefacts
            CommandSetPropertyObject.PropertyIndice = m_AvatarUnitRef.Get().UnitType.PropertyList.IndexOf(propertyType2);
            m_AvatarUnitRef.Get().UnitClientData.SendAIRequest(CommandSetPropertyObject);

            m_AvatarUnitRef.Get().World.ExecuteWithinWriterLock(()=>
            {
              THelperAvatar.SetEquipment(m_AvatarUnitRef.Get(), newEquipment);
            }
            );
          }
        }
      }
      else if(m_AvatarOrNull != null)
      {
        // The record is updated locally first; only a persistent avatar is also saved, and a null
        // reply target falls back to this container.
        m_AvatarOrNull.Equipment = newEquipment;
        if(IsPersistent)
        {
          var messageSetAvatarEquipment = new TMessageSetAvatarEquipment();
          messageSetAvatarEquipment.Equipment = newEquipment;
          messageSetAvatarEquipment.IdAvatar = m_AvatarOrNull.Id;

          if(onMessageReceivedOrNull != null)
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceivedOrNull, messageSetAvatarEquipment);
          else
            TStorageSingleton.GetSingleton().SendDataAsync(this, messageSetAvatarEquipment);
        }
      }
    }

    //-------------------------------------------------------------------------------
    public void SetCaracteristics(Common.Avatar.TCaracteristics newCaracteristics)
    {
      SetCaracteristics(newCaracteristics, this);
    }
    
    //-------------------------------------------------------------------------------
    public void SetCaracteristics(Common.Avatar.TCaracteristics newCaracteristics, IOnMessageReceived onMessageReceivedOrNull)
    {
      // The old caracteristics are read before any write because the Endurance and Mana
      // comparisons below must see the values from before the update.
      if(m_AvatarUnitRef != null)
      {
        if(m_AvatarUnitRef.Get() != null)
        {
          TPropertyType propertyType2;
          var ancienneCaracteristics = THelperAvatar.GetCaracteristics(m_AvatarUnitRef.Get(), out propertyType2);

          var bModificationEndurance = !(ancienneCaracteristics.Endurance == newCaracteristics.Endurance);
          var bModificationMana = !(ancienneCaracteristics.Mana == newCaracteristics.Mana);

          var commandSetPropertyObject = new Common.CommandProtocol.TCommandSetPropertyObject();
          commandSetPropertyObject.UnitId = m_AvatarUnitRef.Get().Id;
          commandSetPropertyObject.TargetObject = newCaracteristics;
          commandSetPropertyObject.PropertyIndice = m_AvatarUnitRef.Get().UnitType.PropertyList.IndexOf(propertyType2);
          m_AvatarUnitRef.Get().UnitClientData.SendAIRequest(commandSetPropertyObject);

          m_AvatarUnitRef.Get().World.ExecuteWithinWriterLock(() =>
          {
            THelperAvatar.SetCaracteristics(m_AvatarUnitRef.Get(), newCaracteristics);
          }
          );

          // Only a changed Endurance recomputes PVMax as PVBase × (1 + Endurance × 0.01 ×
          // BONUS_ENDURANCE_PERCENT_PV), rounded with Math.Round (ties to even); if that constant
          // were 5, Endurance 10 gives a factor of 1.5 and PVBase 200 gives PVMax 300. Current PV
          // is not changed.
          if(bModificationEndurance)
          {
            {
              var endurance = newCaracteristics.Endurance;
              var fMult = (1.0 + endurance * 0.01 * Common.Avatar.TCaracteristics.BONUS_ENDURANCE_PERCENT_PV);
              var iPVBase = THelperProperty.GetPropertyIntValue(m_AvatarUnitRef.Get(), "/CommonProperty/PVBase");

              TPropertyTypeInt propertyTypeInt;
              // The returned value is discarded; the call is made only for the PVMax property type
              // in its out parameter, which gives the index.
              THelperProperty.GetPropertyIntValue(m_AvatarUnitRef.Get(), "/CommonProperty/PVMax", out propertyTypeInt);

              var commandSetPropertyInt = new Common.CommandProtocol.TCommandSetPropertyInt();
              commandSetPropertyInt.UnitId = m_AvatarUnitRef.Get().Id;
              commandSetPropertyInt.TargetInt = Convert.ToInt32(Math.Round(iPVBase * fMult));
              commandSetPropertyInt.PropertyIndice = m_AvatarUnitRef.Get().UnitType.PropertyList.IndexOf(propertyTypeInt);
              m_AvatarUnitRef.Get().UnitClientData.SendAIRequest(commandSetPropertyInt);
            }
          }

          // Same recomputation for ManaMax from ManaBase and BONUS_MANA_PERCENT_MANA, run only
          // when Mana changed.
          if(bModificationMana)
          {
            {
              var mana = newCaracteristics.Mana;
              var fMult = (1.0 + mana * 0.01 * Common.Avatar.TCaracteristics.BONUS_MANA_PERCENT_MANA);
              var iManaBase = THelperProperty.GetPropertyIntValue(m_AvatarUnitRef.Get(), "/CommonProperty/ManaBase");

              TPropertyTypeInt propertyTypeInt;
              THelperProperty.GetPropertyIntValue(m_AvatarUnitRef.Get(), "/CommonProperty/ManaMax", out propertyTypeInt);

              var commandSetPropertyInt = new Common.CommandProtocol.TCommandSetPropertyInt();
              commandSetPropertyInt.UnitId = m_AvatarUnitRef.Get().Id;
              commandSetPropertyInt.TargetInt = Convert.ToInt32(Math.Round(iManaBase * fMult));
              commandSetPropertyInt.PropertyIndice = m_AvatarUnitRef.Get().UnitType.PropertyList.IndexOf(propertyTypeInt);
              m_AvatarUnitRef.Get().UnitClientData.SendAIRequest(commandSetPropertyInt);
            }
          }
        }
      }
      else if(m_AvatarOrNull != null)
      {
        // Same record path as SetEquipment, sending TMessageSetAvatarCaracteristics.
        m_AvatarOrNull.Caracteristics = newCaracteristics;
        if(IsPersistent)
        {
          var messageSetAvatarCaracteristics = new TMessageSetAvatarCaracteristics();
          messageSetAvatarCaracteristics.Caracteristics = newCaracteristics;
          messageSetAvatarCaracteristics.IdAvatar = m_AvatarOrNull.Id;

          if(onMessageReceivedOrNull != null)
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceivedOrNull, messageSetAvatarCaracteristics);
          else
            TStorageSingleton.GetSingleton().SendDataAsync(this, messageSetAvatarCaracteristics);
        }
      }
    }

    //-------------------------------------------------------------------------------
    public bool IsUnit()
    {
      // True only while the unit reference exists and still yields a unit; a record-backed
      // container never counts as a unit.
      if(m_AvatarUnitRef != null)
      {
        if(m_AvatarUnitRef.Get() != null)
          return true;
      }
      return false;
    }
    
    //-------------------------------------------------------------------------------
    public TUnit Unit()
    {
      // Returns the reference's current unit, which is null once the unit is gone.
      return m_AvatarUnitRef.Get();
    }

    //-------------------------------------------------------------------------------
    public Common.Avatar.TAvatar Avatar()
    {
      return m_AvatarOrNull;
    }
    //------------------------------------------------------------------------
    public void EnsureUnitTypeIsLoaded(Action<int> onUnitTypeLoaded, IRessourceLoaderClient ressourceLoaderClient)
    {
      // The callback is stored before any branch so the loader's later OnUnitTypeLoaded can reach
      // it. A live unit answers at once with its type's version id or zero. A record asks
      // GetUnitType_IFP with this as listener and answers at once when the type is already cached;
      // otherwise the callback runs only if the loader later calls OnUnitTypeLoaded.
      m_OnUnitTypeLoaded = onUnitTypeLoaded;
      if(m_AvatarUnitRef != null)
      {
        if(m_AvatarUnitRef.Get() != null)
        {
          onUnitTypeLoaded(THelperUnitType.GetIdUnitTypeVerOrZero(m_AvatarUnitRef.Get().UnitType));
          return;
        }
      }
      if(m_AvatarOrNull != null)
      {
        var unitTypeCache = ressourceLoaderClient.GetUnitType_IFP(m_AvatarOrNull.AvatarStaticInfo.IdUnitTypeVer, this);
        if(unitTypeCache != null)
        {
          OnUnitTypeLoaded(m_AvatarOrNull.AvatarStaticInfo.IdUnitTypeVer);
        }
      }
    }

    //------------------------------------------------------------------------
    public void OnUnitTypeLoaded(int idUnitTypeVer)
    {      
      m_OnUnitTypeLoaded(idUnitTypeVer);
    }

    //------------------------------------------------------------------------
    public int GetEquipmentImage()
    {
      // Gives the static info's IdImageVer, or TImageConst.Transparent when neither a live unit
      // nor a record is available.
      if(m_AvatarUnitRef != null)
      {
        if(m_AvatarUnitRef.Get() != null)
          return THelperAvatar.GetAvatarStaticInfo(m_AvatarUnitRef.Get()).IdImageVer;
      }
      if(m_AvatarOrNull!= null)
      {
        return m_AvatarOrNull.AvatarStaticInfo.IdImageVer;
      }
      return Message.Ressource.TImageConst.Transparent;
    }

    //------------------------------------------------------------------------
    public Common.Avatar.TAvatarStaticInfo GetAvatarStaticInfo()
    {
      if (m_AvatarUnitRef != null)
      {
        if(m_AvatarUnitRef.Get() != null)
          return THelperAvatar.GetAvatarStaticInfo(m_AvatarUnitRef.Get());
      }
      if (m_AvatarOrNull != null)
      {
        return m_AvatarOrNull.AvatarStaticInfo;
      }
      return null;
    }

    //------------------------------------------------------------------------
    public int GetXP()
    {
      if (m_AvatarUnitRef != null)
      {
        if(m_AvatarUnitRef.Get() != null)
          return THelperAvatar.GetXP(m_AvatarUnitRef.Get());
      }
      if (m_AvatarOrNull != null)
      {
        return m_AvatarOrNull.XP;
      }
      return 0;
    }

    //------------------------------------------------------------------------
    public void OnMessageReceived(TMessage message)
    {
    }

    /// <summary>
    /// Starts from the equipment's armor and adds each armor charm granted by learned skills. Every
    /// category and type in the unit type's bonus-and-skill tree is matched by name against each
    /// skill in Caracteristics.SkillList; a match selects LevelList[Level - 1], and a TBonusCharm
    /// whose CharmType is TCharmTypeArmor contributes its armor.
    /// </summary>
    public TArmor CurrentArmor(IRessourceLoaderClient ressourceLoaderClient)
    {
      TUnitType unitType;
      if(m_AvatarUnitRef != null && m_AvatarUnitRef.Get() != null)
      {
        unitType = m_AvatarUnitRef.Get().UnitType;
      }
      else if(m_AvatarOrNull != null)
      {
        var unitTypeCache = ressourceLoaderClient.GetUnitType_IFP(m_AvatarOrNull.AvatarStaticInfo.IdUnitTypeVer, this);
        unitType = unitTypeCache.GetOrCreateUnitType();
      }
      else
        return null;

      TBonusAndSkillArray bonusAndSkillArray;
      unitType.IsAvatar(out bonusAndSkillArray);

      TArmor armor = Equipment.CurrentArmor(ressourceLoaderClient);

      if(bonusAndSkillArray != null && Caracteristics != null && Caracteristics.SkillList != null)
      {
        for(int i = 0; i < bonusAndSkillArray.CategoryList.Count; ++i)
        {
          var bonusOrSkillCategory = bonusAndSkillArray.CategoryList[i];
          for(int t = 0; t < bonusOrSkillCategory.TypeList.Count; ++t)
          {
            var bonusOrSkillType = bonusOrSkillCategory.TypeList[t];

            for(int j = 0; j < Caracteristics.SkillList.Count; ++j)
            {
              var boniSkill = Caracteristics.SkillList[j];

              // A skill at Level 2 in a type with three levels uses LevelList[1]; Level 0 or 4 is
              // skipped, so the index stays in range.
              if(bonusOrSkillCategory.CategoryNameToTranslate == boniSkill.CategoryNameToTranslate
                && bonusOrSkillType.TypeNameToTranslate == boniSkill.TypeNameToTranslate
                && (boniSkill.Level > 0)
                && (boniSkill.Level <= bonusOrSkillType.LevelList.Count)
                )
              {
                TBonus bonus;
                bonus = bonusOrSkillType.LevelList[boniSkill.Level - 1].GetBonus();
                if(bonus != null && bonus is TBonusCharm && ((bonus as TBonusCharm).CharmType) is TCharmTypeArmor)
                {
                  var charmTypeArmor = ((bonus as TBonusCharm).CharmType) as TCharmTypeArmor;

                  // The first armor found is used as is, and each later one wraps the running
                  // total, so sources a, b, c give TArmorSum(TArmorSum(a, b), c).
                  if(armor == null)
                  {
                    armor = (TArmor)charmTypeArmor.Armor;
                  }
                  else
                  {

                    armor = new TArmorSum(armor, charmTypeArmor.Armor);
                  }
                }

              }
            }
          }
        }
      }

      return armor;
    }

    //------------------------------------------------------------------------
  }
}
