/*
 * Tracks an avatar's gold, bag and bag-size level, and derives totals from whatever artifacts a
 * subclass reports through the abstract RetrieveAllArtifact and its eight slot flags. The stat
 * bonus methods gather the equipped slots, look up each artifact's definition through the
 * IGetArtifactById passed in, and sum what that definition gives at the instance's echelon. Craft,
 * add and remove operations that return a TEquipment work on a copy made by the TODX singleton,
 * while the protected bag-removal helpers change this object and re-sort the bag. Gold is a plain
 * counter and never a bag item, so the presence and quantity queries add it separately under
 * TArtifactConst.GOLD.
 */
using System;
using System.Collections.Generic;
using Common.Generic;
using Common.Unit;
using Common.ODX;

namespace Common.Avatar
{
    /// <summary>
    /// Implements IComparer over its own bag entries so SortBag can pass this object to Bag.Sort.
    /// </summary>
    public abstract class TEquipment : TSuper, IComparer<TEquipmentItem>
    {       
        /// <summary>
        /// Gold is counted here rather than stored in Bag, which is why the queries below treat the
        /// GOLD id as a special case.
        /// </summary>
        [ODX]
        public Int32 Gold;

        /// <summary>
        /// Bag may be null until CurrentBag or AddToBag creates it. Each entry pairs one artifact
        /// instance with a quantity, and SortBag re-sorts it whenever an entry is added or removed.
        /// </summary>
        [ODX]
        public TList<TEquipmentItem> Bag;        

        /// <summary>
        /// Count of bag upgrades bought; SizeOfBag grows linearly with it, and both slot prices
        /// grow with it.
        /// </summary>
        [ODX]
        public Int32 BagSizeLevel;       

        public TEquipment()
        {
        }

        /// <summary>
        /// Sums the definition's life-recovery percent over the equipped artifacts and turns it
        /// into a factor. For example, bonuses of 10 and 15 give (100 + 25) / 100 = 1.25. With
        /// nothing equipped the factor is 1.0, and negative sums give a factor below 1.
        /// </summary>
        public double BonusLifeRecoveryMultiplicator(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            // The flags take handled weapons, armor, helmet, gems, boots and gloves, but leave out
            // not-handled weapons and the bag, so only equipped items count toward bonuses.
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++ )
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).BonusLifeRecoveryPercent;
            }
            return ((100.0 + bonus) / 100.0);
        }

        /// <summary>
        /// Same shape as the life factor but reads BonusManaRecoveryPercent. Only the definition's
        /// percent counts; the instance adds nothing of its own.
        /// </summary>
        public double BonusManaRecoveryMultiplicator(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];                
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).BonusManaRecoveryPercent;
            }
            return ((100.0 + bonus) / 100.0);
        }

        /// <summary>
        /// Each equipped instance adds two parts: the definition's agility at that instance's
        /// echelon, plus the agility stored on the instance itself. For example, an echelon bonus
        /// of 3 and an instance bonus of 2 add 5.
        /// </summary>
        public Int32 BonusAgility(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).GetBonusAgility(ai.Echelon)+ai.BonusAgility;
            }
            return bonus;
        }

        /// <summary>
        /// Uses the same per-instance sum as BonusAgility but keeps it per instance, for display.
        /// Instances whose total is zero are left out, so an empty result means no agility
        /// contribution.
        /// </summary>
        public TDictionary<TArtifactInstance, Int32> BonusAgilityDetail(IGetArtifactById getArtifactById)
        {
            TDictionary<TArtifactInstance, Int32> result = new TDictionary<TArtifactInstance, Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                Int32 bonus = getArtifactById.GetArtifact(ai.IdArtifact).GetBonusAgility(ai.Echelon) + ai.BonusAgility;
                if (bonus != 0)
                {
                    result[ai] = bonus;
                }
            }
            return result;
        }

        /// <summary>
        /// Strength total, built the same way: the echelon bonus from the definition plus the
        /// instance's own BonusStrength.
        /// </summary>
        public Int32 BonusStrength(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).GetBonusStrength(ai.Echelon) + ai.BonusStrength;
            }
            return bonus;
        }

        /// <summary>
        /// Per-instance breakdown of BonusStrength; zero contributions are omitted.
        /// </summary>
        public TDictionary<TArtifactInstance, Int32> BonusStrengthDetail(IGetArtifactById getArtifactById)
        {
            TDictionary<TArtifactInstance, Int32> result = new TDictionary<TArtifactInstance, Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                Int32 bonus = getArtifactById.GetArtifact(ai.IdArtifact).GetBonusStrength(ai.Echelon) + ai.BonusStrength;
                if (bonus != 0)
                {
                    result[ai] = bonus;
                }
            }
            return result;
        }

        /// <summary>
        /// Damage total: the definition's echelon damage plus the instance's BonusDamage, summed
        /// over the equipped slots.
        /// </summary>
        public Int32 BonusDamage(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).GetBonusDamage(ai.Echelon)+ai.BonusDamage;
            }
            return bonus;
        }

        /// <summary>
        /// Unlike the other stat totals, this one reads only the definition's critical percent at
        /// the echelon and has no instance-level term.
        /// </summary>
        public Int32 BonusPercentCritical(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).GetBonusPercentCritical(ai.Echelon);
            }
            return bonus;
        }

        /// <summary>
        /// Per-instance breakdown of BonusDamage, keyed by instance; instances that add zero are
        /// skipped.
        /// </summary>
        public TDictionary<TArtifactInstance, Int32> BonusDamageDetail(IGetArtifactById getArtifactById)
        {
            TDictionary<TArtifactInstance, Int32> result = new TDictionary<TArtifactInstance, Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                Int32 bonus = getArtifactById.GetArtifact(ai.IdArtifact).GetBonusDamage(ai.Echelon) + ai.BonusDamage;
                if (bonus != 0)
                {
                    result[ai] = bonus;
                }
            }
            return result;
        }

        /// <summary>
        /// Luck total, built like the other stats: echelon bonus plus instance bonus.
        /// </summary>
        public Int32 BonusLuck(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).GetBonusLuck(ai.Echelon) + ai.BonusLuck;
            }
            return bonus;
        }

        /// <summary>
        /// Per-instance luck contributions, without zeros.
        /// </summary>
        public TDictionary<TArtifactInstance, Int32> BonusLuckDetail(IGetArtifactById getArtifactById)
        {
            TDictionary<TArtifactInstance, Int32> result = new TDictionary<TArtifactInstance, Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                Int32 bonus = getArtifactById.GetArtifact(ai.IdArtifact).GetBonusLuck(ai.Echelon) + ai.BonusLuck;
                if (bonus != 0)
                {
                    result[ai] = bonus;
                }
            }
            return result;
        }

        /// <summary>
        /// Wisdom total over the equipped slots.
        /// </summary>
        public Int32 BonusWisdom(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).GetBonusWisdom(ai.Echelon) + ai.BonusWisdom;
            }
            return bonus;
        }

        /// <summary>
        /// Per-instance wisdom contributions, without zeros.
        /// </summary>
        public TDictionary<TArtifactInstance, Int32> BonusWisdomDetail(IGetArtifactById getArtifactById)
        {
            TDictionary<TArtifactInstance, Int32> result = new TDictionary<TArtifactInstance, Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                Int32 bonus = getArtifactById.GetArtifact(ai.IdArtifact).GetBonusWisdom(ai.Echelon) + ai.BonusWisdom;
                if (bonus != 0)
                {
                    result[ai] = bonus;
                }
            }
            return result;
        }

        /// <summary>
        /// Intelligence total over the equipped slots.
        /// </summary>
        public Int32 BonusIntelligence(IGetArtifactById getArtifactById)
        {
            Int32 bonus = 0;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                bonus += getArtifactById.GetArtifact(ai.IdArtifact).GetBonusIntelligence(ai.Echelon) + ai.BonusIntelligence;
            }
            return bonus;
        }

        /// <summary>
        /// Per-instance intelligence contributions, without zeros.
        /// </summary>
        public TDictionary<TArtifactInstance, Int32> BonusIntelligenceDetail(IGetArtifactById getArtifactById)
        {
            TDictionary<TArtifactInstance, Int32> result = new TDictionary<TArtifactInstance, Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                Int32 bonus = getArtifactById.GetArtifact(ai.IdArtifact).GetBonusIntelligence(ai.Echelon) + ai.BonusIntelligence;
                if (bonus != 0)
                {
                    result[ai] = bonus;
                }
            }
            return result;
        }

        /// <summary>
        /// Subclasses append one entry per artifact held in each slot whose flag is true; the flags
        /// follow the parameter order shown. Callers pass a fresh list, and every method here reads
        /// only the entries it gets back.
        /// </summary>
        public abstract void RetrieveAllArtifact(Boolean handledWeapons, Boolean armor, Boolean helmet, Boolean notHandledWeapons, Boolean gems, Boolean boot, Boolean glove, Boolean bag, ref TListStruct20<TArtifactInstance> listToFill);

        /// <summary>
        /// Looks in every slot, the bag included. Gold never appears in those lists, so it counts
        /// as present only when the GOLD id is asked for and Gold is positive.
        /// </summary>
        public Boolean Contains(TArtifact artifact)
        {
            TListStruct20<TArtifactInstance> listToFill = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, true, true, true, true, true, ref listToFill);
            for (Int32 i = 0; i < listToFill.Count; i++)
            {
                TArtifactInstance ai = listToFill[i];
                if (ai.IdArtifact == artifact.Id)
                {
                    return true;
                }
            }
            if ((artifact.Id == TArtifactConst.GOLD) && ( Gold > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subclasses return a copy with the given instance removed; a matching item is chosen by
        /// instance equality.
        /// </summary>
        public abstract TEquipment CloneAndRemoveArtifact(TArtifactInstance artifactInstance, Int32 quantity);
        /// <summary>
        /// The same as above but matched by artifact id only, so any instance of that artifact may
        /// be taken. CraftArtifact relies on this.
        /// </summary>
        public abstract TEquipment CloneAndRemoveArtifact_NotPrecise(Int32 artifactId, Int32 quantity);

        /// <summary>
        /// For gold, subtracts quantity and stops at zero: Gold 50 with quantity 80 leaves 0. The
        /// call returns true even when Gold was already 0. For other artifacts it takes one unit
        /// from the first bag entry whose instance IsEqual the argument, and it returns false when
        /// nothing matches or Bag is null.
        /// </summary>
        protected Boolean RemoveGoldOrArtifactFromBag_IFP(TArtifactInstance artifactInstance, Int32 quantity)
        {
            if (artifactInstance.IdArtifact == TArtifactConst.GOLD)
            {
                if (Gold > quantity)
                {
                    Gold -= quantity;
                }
                else
                {
                    Gold = 0;
                }
                return true;
            }
            if (Bag != null)
            {
                TEquipmentItem itemFound = null;
                foreach (TEquipmentItem item in Bag)
                {
                    if (artifactInstance.IsEqual(item.ArtifactInstance))
                    {
                        itemFound = item;
                        break;
                    }
                }
                if (itemFound != null)
                {
                    // An entry with several units only loses one; the entry itself goes only when
                    // its last unit is taken.
                    if (itemFound.Quantity > 1)
                    {
                        itemFound.Quantity--;
                    }
                    else
                    {
                        Bag.Remove(itemFound);
                        SortBag();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Id-based variant: the first entry in sorted bag order with this artifact id gives up one
        /// unit, whatever its echelon or instance bonuses.
        /// </summary>
        protected Boolean RemoveGoldOrArtifactFromBag_IFP(Int32 artifactId, Int32 quantity)
        {
            if (artifactId == TArtifactConst.GOLD)
            {
                if (Gold > quantity)
                {
                    Gold -= quantity;
                }
                else
                {
                    Gold = 0;
                }
                return true;
            }
            if (Bag != null)
            {
                TEquipmentItem itemFound = null;
                foreach (TEquipmentItem item in Bag)
                {
                    if (artifactId == item.ArtifactInstance.IdArtifact)
                    {
                        itemFound = item;
                        break;
                    }
                }
                if (itemFound != null)
                {
                    if (itemFound.Quantity > 1)
                    {
                        itemFound.Quantity--;
                    }
                    else
                    {
                        Bag.Remove(itemFound);
                        SortBag();
                    }
                    return true;
                }
            }
            return false;
        }

        

        /// <summary>
        /// Expands each entry by its quantity. An item with Quantity 3 adds the same instance three
        /// times, so callers that count list entries get the true totals.
        /// </summary>
        protected void RetrieveAllArtifactFromBag(ref TListStruct20<TArtifactInstance> listToFill)
        {
            if (Bag != null)
            {
                foreach (TEquipmentItem item in Bag)
                {
                    for (Int32 i = 0; i < item.Quantity; i++)
                    {
                        listToFill.Add(item.ArtifactInstance);
                    }
                }
            }
        }

        public abstract TArtifact CurrentLeftHand(IGetArtifactById getArtifactById);

        public abstract void AddArmor(TArtifactInstance artifactInstance);
        public abstract Boolean CanAddArmor(IGetArtifactById getArtifactById);
        /// <summary>
        /// Folds one more instance into a running armor value. With no new instance, or an artifact
        /// that gives no armor at its echelon, the old value is returned unchanged. With no
        /// previous armor, the new piece's armor, or null, is returned. When both are present they
        /// are wrapped in a TArmorSum, so equipping n armored pieces builds a chain of nested sums.
        /// </summary>
        private TArmor AddArmor_IFP(TArmor oldArmorOrNull, TArtifactInstance newArtifactInstanceOrNull, IGetArtifactById getArtifactById)
        {
            TArtifact newArtifactOrNull = null;
            if (newArtifactInstanceOrNull != null)
            {
                newArtifactOrNull = getArtifactById.GetArtifact(newArtifactInstanceOrNull.IdArtifact);
            }
            if (oldArmorOrNull == null)
            {
                if (newArtifactOrNull == null)
                {
                    return null;
                }
                return newArtifactOrNull.GetArmorOrNull(newArtifactInstanceOrNull.Echelon);
            }
            else
            {
                if (newArtifactOrNull == null)
                {
                    return oldArmorOrNull;
                }
                TArmor newArmor = newArtifactOrNull.GetArmorOrNull(newArtifactInstanceOrNull.Echelon);
                if (newArmor != null)
                {
                    return new TArmorSum(oldArmorOrNull, newArmor);
                }
                else
                {
                    return oldArmorOrNull;
                }
            }
        }

        public abstract void AddGem(TArtifactInstance artifactInstance);
        public abstract Boolean CanAddGem(IGetArtifactById getArtifactById);

        public abstract void AddHelmet(TArtifactInstance artifactInstance);
        public abstract Boolean CanAddHelmet(IGetArtifactById getArtifactById);

        public abstract void AddWeapon(TArtifact artifact, TArtifactInstance artifactInstance, Boolean isTwoHandWeapon);
        public abstract Boolean CanAddWeapon(TArtifact artifact, Boolean isTwoHandWeapon, IGetArtifactById getArtifactById);

        public abstract void AddBoot(TArtifactInstance artifactInstance);
        public abstract Boolean CanAddBoot(IGetArtifactById getArtifactById);

        public abstract void AddGlove(TArtifactInstance artifactInstance);
        public abstract Boolean CanAddGlove(IGetArtifactById getArtifactById);

        /// <summary>
        /// Compares each recipe entry with the counts across all slots, the bag and gold included.
        /// For example, a recipe needing 3 of id 7 while only 2 are held returns false with
        /// missingArtifactId 7. It stops at the first entry that fails. A null CraftList always
        /// succeeds, and missingArtifactId then stays 0.
        /// </summary>
        public Boolean CanCraftArtifact(TArtifact artifact, out Int32 missingArtifactId)
        {
            missingArtifactId = 0;
            if (artifact.CraftList != null)
            {
                TDictionary<Int32, Int32> dicoArtifactIdToNbr = GetAllArtifactQuantity();
                foreach (TArtifactQuantity craftItem in artifact.CraftList)
                {
                    if (!dicoArtifactIdToNbr.ContainsKey(craftItem.IdArtifact))
                    {
                        missingArtifactId = craftItem.IdArtifact;
                        return false;
                    }
                    if (dicoArtifactIdToNbr[craftItem.IdArtifact] < craftItem.Quantity)
                    {
                        missingArtifactId = craftItem.IdArtifact;
                        return false;
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Returns a copy with every ingredient unit removed, one CloneAndRemoveArtifact_NotPrecise
        /// call per unit, so each call yields a new copy that the next call works on. The crafted
        /// artifact itself is not added here.
        /// </summary>
        public TEquipment CraftArtifact(TArtifact artifact)
        {
            GetAllArtifactQuantity();
            TEquipment clone = TODX.GetSingleton().Clone(this);
            if (artifact.CraftList != null)
            {
                foreach (TArtifactQuantity craftItem in artifact.CraftList)
                {
                    for (int i = 0; i < craftItem.Quantity; i++)
                    {
                        clone = clone.CloneAndRemoveArtifact_NotPrecise(craftItem.IdArtifact, 1);
                    }
                }
            }
            return clone;
        }

        /// <summary>
        /// Sums armor over the equipped slots with AddArmor_IFP, starting from null. The result
        /// stays null when no equipped piece gives armor.
        /// </summary>
        public TArmor CurrentArmor(IGetArtifactById getArtifactById)
        {
            TArmor sum = null;
            TListStruct20<TArtifactInstance> listTai = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, false, true, true, true, false, ref listTai);
            for (Int32 i = 0; i < listTai.Count; i++)
            {
                TArtifactInstance ai = listTai[i];
                sum = AddArmor_IFP(sum, ai, getArtifactById);
            }
            return sum;
        }
        
        public Int32 GoldQuantity()
        {
            return Gold;
        }

        protected abstract Int32 InitialSizeOfBag
        {
            get;
        }

        protected abstract Int32 DeltaSizeOfBag
        {
            get;
        }

        /// <summary>
        /// Linear capacity. For example, an initial size of 20 and a delta of 5 at level 2 give 30
        /// slots.
        /// </summary>
        public Int32 SizeOfBag()
        {
            return InitialSizeOfBag + BagSizeLevel * DeltaSizeOfBag;
        }

        /// <summary>
        /// The gold price doubles with each level: level 0 costs 1000 and level 3 costs 8000. The
        /// product fits in Int32 only up to level 21.
        /// </summary>
        public Int32 PriceMoreSlot()
        {
            return 1000 * (Int32)System.Math.Pow(2, BagSizeLevel);
        }

        /// <summary>
        /// The diamond price rises by 5 per level: level 0 costs 5 and level 2 costs 15.
        /// </summary>
        public Int32 PriceMoreSlotDiamond()
        {
            return (1 + BagSizeLevel) * 5;
        }

        /// <summary>
        /// Flat default price that subclasses may override.
        /// </summary>
        public virtual Int32 PriceMoreGemSlotDiamond()
        {
            return 1;
        }

        /// <summary>
        /// Only artifacts without NoSpaceNeeded use slots, and each unit of quantity uses one slot.
        /// The result is clamped at zero, so 32 used slots in a 30-slot bag gives 0, not -2. A null
        /// bag leaves the full size free.
        /// </summary>
        public Int32 AvailableSizeOfBag(IGetArtifactById getArtifactById)
        {
            if (Bag != null)
            {
                Int32 needed = 0;
                foreach (TEquipmentItem item in Bag)
                {
                    TArtifact artifact = getArtifactById.GetArtifact(item.ArtifactInstance.IdArtifact);
                    if (!artifact.NoSpaceNeeded)
                    {
                        needed += item.Quantity;
                    }
                }
                if (needed >= SizeOfBag())
                {
                    return 0;
                }
                else
                {
                    return SizeOfBag() - needed;
                }
            }
            return SizeOfBag();
        }

        public abstract Int32 IdUsableArtifactNotInBagOrZero
        {
            get;
        }

        public abstract void RemoveUsableArtifactNotInBag();                

        /// <summary>
        /// Creates the bag on first use, so callers always get a list they can add to.
        /// </summary>
        public TList<TEquipmentItem> CurrentBag()
        {
            if (Bag == null)
            {
                Bag = new TList<TEquipmentItem>();
            }
            return Bag;
        }

        /// <summary>
        /// Gold just raises the copy's counter by quantity. Any other artifact is added quantity
        /// times through its own AddToEquipment on the copy, which decides where it goes.
        /// </summary>
        public TEquipment CloneAndAddArtifact(TArtifactInstance artifactInstance, TArtifact artifact, Int32 quantity)
        {
            TEquipment clone = TODX.GetSingleton().Clone(this);
            if (artifactInstance.IdArtifact == TArtifactConst.GOLD)
            {
                clone.Gold += quantity;
            }
            else
            {
                for (Int32 i = 0; i < quantity; i++)
                {
                    artifact.AddToEquipment(artifactInstance, clone);
                }
            }
            return clone;
        }

        public TEquipment CloneAndRemoveArtifact(TArtifactInstance artifactInstance)
        {
            return CloneAndRemoveArtifact(artifactInstance, 1);
        }

        /// <summary>
        /// Merges with an existing entry whose instance IsEqual the argument by raising its
        /// quantity; otherwise it stores a clone of the instance as a new entry. Only a new entry
        /// triggers a re-sort, because raising a quantity leaves the order unchanged.
        /// </summary>
        public void AddToBag(TArtifactInstance artifactInstance)
        {
            if (Bag == null)
            {
                Bag = new TList<TEquipmentItem>();
            }
            foreach (TEquipmentItem existingItem in Bag)
            {
                if (existingItem.ArtifactInstance.IsEqual(artifactInstance))
                {
                    existingItem.Quantity++;
                    return;
                }
            }
            TEquipmentItem item = new TEquipmentItem();
            item.Quantity = 1;
            item.ArtifactInstance = TODX.GetSingleton().Clone(artifactInstance);
            Bag.Add(item);
            SortBag();
        }

        /// <summary>
        /// Orders bag entries by their artifact instances' CompareTo, ignoring quantity.
        /// </summary>
        public int Compare(TEquipmentItem x, TEquipmentItem y)
        {
            return x.ArtifactInstance.CompareTo(y.ArtifactInstance);
        }

        /// <summary>
        /// Collects the ids found in every slot and the bag through Add_IFN, plus GOLD when Gold is
        /// non-zero.
        /// </summary>
        public TList<Int32> GetArtifactDependencies()
        {
            TList<Int32> result = new TList<Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, true, true, true, true, true, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                result.Add_IFN(ai.IdArtifact);
            }
            if (Gold != 0)
            {
                result.Add_IFN(TArtifactConst.GOLD);
            }
            return result;
        }

        /// <summary>
        /// Counts list entries per artifact id across all slots, the bag included. The GOLD key is
        /// then always set to Gold, even when Gold is 0. CanCraftArtifact reads this map.
        /// </summary>
        public TDictionary<Int32, Int32> GetAllArtifactQuantity()
        {
            TDictionary<Int32, Int32> result = new TDictionary<Int32, Int32>();
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, true, true, true, true, true, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                if (!result.ContainsKey(ai.IdArtifact))
                {
                    result[ai.IdArtifact] = 0;
                }
                result[ai.IdArtifact]++;
            }
            result[TArtifactConst.GOLD] = Gold;
            return result;
        }

        /// <summary>
        /// Reads the bag entries directly with their quantities, then fetches the other slots with
        /// the bag flag false, so bag items are not counted twice. Gold is added on top only when
        /// it is non-zero.
        /// </summary>
        public TDictionary<Int32, Int32> GetDicoArtifactIdToQuantity()
        {
            TDictionary<Int32, Int32> result = new TDictionary<Int32, Int32>();
            if (Bag != null)
            {
                foreach (TEquipmentItem item in Bag)
                {
                    if (!result.ContainsKey(item.ArtifactInstance.IdArtifact))
                    {
                        result[item.ArtifactInstance.IdArtifact] = 0;
                    }
                    result[item.ArtifactInstance.IdArtifact] += item.Quantity;
                }
            }
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, true, true, true, true, true, true, false, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                if (!result.ContainsKey(ai.IdArtifact))
                {
                    result[ai.IdArtifact] = 0;
                }
                result[ai.IdArtifact]++;
            }
            if (Gold != 0)
            {
                if (!result.ContainsKey(1))
                {
                    result[TArtifactConst.GOLD] = 0;
                }
                result[TArtifactConst.GOLD] += Gold;
            }
            return result;
        }

        public abstract TWeapon CurrentWeapon(IGetArtifactById getArtifactById);

        /// <summary>
        /// Looks at handled weapons, not-handled weapons and the bag, and keeps the largest
        /// ShootRadius among instances that resolve to a weapon at their echelon. The radius starts
        /// at 1, so radii of 0.5 and 3 give 3, and no weapons gives 1.
        /// </summary>
        public Double MaxShootRadius(IGetArtifactById getArtifactById)
        {
            Double result = 1;
            TListStruct20<TArtifactInstance> listAI = new TListStruct20<TArtifactInstance>();
            RetrieveAllArtifact(true, false, false, true, false, false, false, true, ref listAI);
            for (Int32 i = 0; i < listAI.Count; i++)
            {
                TArtifactInstance ai = listAI[i];
                TArtifact artifact = getArtifactById.GetArtifact(ai.IdArtifact);
                if (artifact != null)
                {
                    TWeapon weapon = artifact.GetWeaponOrNull(ai.Echelon);
                    if (weapon != null)
                    {
                        if (weapon.ShootRadius > result)
                        {
                            result = weapon.ShootRadius;
                        }
                    }
                }
            }
            return result;
        }

        public abstract String SlotManagerClassName
        {
            get;
        }

        /// <summary>
        /// Does nothing while Bag is null; otherwise it sorts with Compare above.
        /// </summary>
        public void SortBag()
        {
            if (Bag != null)
            {
                Bag.Sort(this);
            }
        }
    }
}
