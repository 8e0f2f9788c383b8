/*
 * Holds an avatar's stat levels, weapon XP counters, skill levels and kill statistics, and turns
 * them into weapon bonuses. A static constructor fills a shared XP threshold table once, and
 * GetLevel and GetXP convert between weapon XP and level through it. ModifyWeaponWithAvatarCarac
 * combines the stats with equipment and initial characteristics to build a bonused weapon copy,
 * with separate arcade and non-arcade rules.
 */
namespace Common.Avatar
{
    using System;
    using Common.Generic;
    using Common.ODX;
    using Common.Unit;
    using Common;

    [ODXDoc(Name = "Caracteristics", Tip = "Avatar caracteristics.")]
	public class TCaracteristics : TSuper
	{
        /// <summary>
        /// Multiplier applied to the summed damage and mastery levels in
        /// ModifyWeaponWithAvatarCarac; at 1, each level adds one point.
        /// </summary>
        public static int BONUS_DAMAGE = 1;

        // Bonus endurance
        public static double BONUS_ENDURANCE_PERCENT_PV = 5;

        // Bonus mana
        public static double BONUS_MANA_PERCENT_MANA = 10;

        public static int BONUS_GOLD_PERCENT = 10;

        public static int BONUS_XP_PERCENT = 1;

        public static int BONUS_INJURE_PERCENT = 1;

        // Base injure propability
        public static int BASE_INJURE_PERCENT = 65;

        // Hit to levels
        static private int[] m_LevelToNbHitArray;

        /// <summary>
        /// Fills m_LevelToNbHitArray with the XP needed to reach each level 0 to 79: 10 * (1.2^i -
        /// 1) / 0.2, the running sum 10 + 12 + 14.4 + ..., rounded. Level 0 needs 0, level 1 needs
        /// 10, level 2 needs 22, level 3 needs 36 and level 4 needs 54.
        /// </summary>
        static TCaracteristics()
        {
            // Init
            double RepriseXP = 1.2;
            int nbLevels = 80;
            TCaracteristics.m_LevelToNbHitArray = new int[nbLevels];
            for (int i = 0; i < nbLevels; i++)
            {
                // Init the array with this formula
                double n = 10 * (1 - Math.Exp(i * Math.Log(RepriseXP))) / (1 - RepriseXP);
                int n_ento = (int)(Math.Round(n));

                TCaracteristics.m_LevelToNbHitArray[i] = n_ento;
            }
        }

        /// <summary>
        /// Mastery level added for brute-force weapons outside arcade mode.
        /// </summary>
        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="Increase damage.")]
		/// <summary>
		/// Level of strength.
		/// </summary>
		public int Strength;
			
        [ODXConstraintIsIntPositiveOrZero(Tip="Increase life points.")]
        [ODX]
        /// <summary>
        /// Level of endurance.
        /// </summary>
        public int Endurance;

        /// <summary>
        /// Added to the last CopyAndAddBonus argument in every mode, and used as the mastery level
        /// for weapons that are neither magic nor brute force.
        /// </summary>
        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="Ability to injure and not avoid injuries.")]
        /// <summary>
        /// Level of agility.
        /// </summary>
        public int Agility;

        /// <summary>
        /// Mastery level added for magic weapons outside arcade mode.
        /// </summary>
        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="Increase magic damage.")]
        /// <summary>
        /// Level of intelligence.
        /// </summary>
        public int Intelligence;
		
        /// <summary>
        /// Added to the damage bonus for every weapon, in both modes.
        /// </summary>
        [ODXConstraintIsIntPositiveOrZero(Tip="Increase damage.")]
        [ODX]
        /// <summary>
        /// Level of damage dealt.
        /// </summary>
        public int Damage;
		
        [ODXConstraintIsIntPositiveOrZero(Tip="Increase mana.")]
        [ODX]
        /// <summary>
        /// Level of mana available.
        /// </summary>
        public int Mana;

        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="XP Melee.")]
        /// <summary>
		/// Number of XP for Melee
		/// </summary>
		public int XPMelee;
			
        [ODXConstraintIsIntPositiveOrZero(Tip="XP Projectile.")]
        [ODX]
        /// <summary>
		/// Number of XP for Projectile
		/// </summary>
		public int XPProjectile;

        [ODXConstraintIsIntPositiveOrZero(Tip="XP Attack Magic.")]
        [ODX]
        /// <summary>
		/// Number of XP for attack magic
		/// </summary>
		public int XPAttackMagic;

        /// <summary>
        /// May be null; SkillValuesAlreadyIncreased sums the Level of each entry.
        /// </summary>
        [ODX]
        [ODXConstraintIsListNullOrConstraintOK(Tip="Skills.")]
        public TList<TBonusAndSkillLevel> SkillList;

        [ODXConstraintIsListNullOrConstraintOK(Tip="UnitKilled.")]
        [ODX]
        public TList<TUnitKilledStatistics> UnitKilledList;

		public TCaracteristics()
		{
		}
		
		// Number of levels already increased
		public int LevelValuesAlreadyIncreased()
		{
			// return
			return Strength + Endurance + Agility + Intelligence + Damage + Mana + 1;
		}

        // Number of skill levels already increased
        // 1 : original strength
        // 2 : original agility
        public int SkillValuesAlreadyIncreased(bool isArcade)
        {
            // Outside arcade mode the count starts at 1 rather than 0; e.g. two skills at levels 2
            // and 3 give 6, or 5 in arcade mode.
            int n = 0;
            if (!isArcade)
            {
                // Init
                n = 1;
            }

            // Add
            if (SkillList != null)
            {
                for (int i = 0; i < SkillList.Count; i++)
                {
                    TBonusAndSkillLevel bonusAndSkillLevel = SkillList[i];
                    n += bonusAndSkillLevel.Level;
                }
            }

            // return
            return n;
        }

        /// <summary>
        /// Returns the highest level whose threshold does not exceed weaponXP: with 30 XP the scan
        /// stops at index 3 (36 &gt; 30) and returns 2, and below 10 XP it returns 0. XP at or
        /// beyond the last threshold returns the table length, 80.
        /// </summary>
        public int GetLevel(int weaponXP)
        {
            // Tanking to get level from XP
            for (int i = 1; i < TCaracteristics.m_LevelToNbHitArray.Length; i++)
            {
                // Increasing
                if (TCaracteristics.m_LevelToNbHitArray[i] > weaponXP)
                {
                    // Retour
                    return i - 1;
                }
            }

            // Maximuim level
            return TCaracteristics.m_LevelToNbHitArray.Length;
        }

        /// <summary>
        /// Looks up the XP threshold for a level, clamping any level at or above the table length
        /// to the last entry.
        /// </summary>
        public int GetXP(int level)
        {
            // Check bounds
            if (level >= TCaracteristics.m_LevelToNbHitArray.Length)
            {
                // Maximum level
                return TCaracteristics.m_LevelToNbHitArray[TCaracteristics.m_LevelToNbHitArray.Length - 1];
            }

            // Retour
            return TCaracteristics.m_LevelToNbHitArray[level];
        }

        /// <summary>
        /// Outside arcade mode, the weapon's XP category picks one mastery stat plus its equipment
        /// bonus: intelligence for magic, strength for brute force, and agility otherwise,
        /// including a null category. In arcade mode that mastery bonus stays 0.
        /// </summary>
        public TWeapon ModifyWeaponWithAvatarCarac(TWeapon weapon, TEquipment equipment, IGetInitialCaracteristics getInitialCaracteristics, IGetArtifactById getArtifactById, bool isArcadeMode)
        {
            int bonusAddLocal = 0;
            if (isArcadeMode == false)
            {
                // Getting bonus from mastery
                if (weapon.XPCategory != null && weapon.XPCategory.IsMagic)
                {
                    bonusAddLocal = this.Intelligence + equipment.BonusIntelligence(getArtifactById);
                }
                else if (weapon.XPCategory != null && weapon.XPCategory.IsBruteForce)
                {
                    bonusAddLocal = this.Strength + equipment.BonusStrength(getArtifactById);
                }
                else
                {
                    bonusAddLocal = this.Agility + equipment.BonusAgility(getArtifactById);
                }
            }

            // Adding
            // Damage
            int bonusAddLocalDamage = this.Damage + equipment.BonusDamage(getArtifactById);

            // Map level -> to -> bonus damage or mana - agilité pournt pour l'instant
            int intDamagesOrMana = (bonusAddLocalDamage + bonusAddLocal) * TCaracteristics.BONUS_DAMAGE;

            // Critical
            int bonusCritial = equipment.BonusPercentCritical(getArtifactById);

            // Bonus damage
            TWeapon weaponToReturn;
            // Only arcade mode passes the equipment critical bonus and builds on the initial
            // damage characteristic; the non-arcade branches pass 0 for critical and a
            // weapon-level multiplier instead of 1.
            if (isArcadeMode)
            {
                weaponToReturn = weapon.CopyAndAddBonus(1, getInitialCaracteristics.GetDamage() + intDamagesOrMana, 1, bonusCritial, getInitialCaracteristics.GetAgility() + this.Agility + equipment.BonusAgility(getArtifactById));
            }
            else
            {
                // Stays 1 without an XP category; otherwise the weapon level scales it, e.g. level
                // 20 gives (100 + 20) / 100 = 1.2.
                double dblBonusWithXP = 1;
                if (weapon.XPCategory != null)
                {
                    // XP
                    int xp = weapon.XPCategory.GetXP(this);

                    // Level
                    int weaponLevel = this.GetLevel(xp);

                    // Let's say 100 lvl = 2
                    dblBonusWithXP = (100.0 + weaponLevel) / 100.0;
                }

                // Bonus damage
                if (weapon.XPCategory != null && weapon.XPCategory.IsMagic)
                {
                    // The base for the bonus follows the mastery stat: initial intelligence here,
                    // initial strength for brute force and initial agility otherwise. For example,
                    // Damage 1 and 5 mastery points add 6 on top of that base.
                    weaponToReturn = weapon.CopyAndAddBonus(1, getInitialCaracteristics.GetIntelligence() + intDamagesOrMana, dblBonusWithXP, 0, getInitialCaracteristics.GetAgility() + this.Agility + equipment.BonusAgility(getArtifactById));
                }
                else if (weapon.XPCategory != null && weapon.XPCategory.IsBruteForce)
                {
                    weaponToReturn = weapon.CopyAndAddBonus(1, getInitialCaracteristics.GetStrength() + intDamagesOrMana, dblBonusWithXP, 0, getInitialCaracteristics.GetAgility() + this.Agility + equipment.BonusAgility(getArtifactById));
                }
                else
                {
                    weaponToReturn = weapon.CopyAndAddBonus(1, getInitialCaracteristics.GetAgility() + intDamagesOrMana, dblBonusWithXP, 0, getInitialCaracteristics.GetAgility() + this.Agility + equipment.BonusAgility(getArtifactById));
                }
            }

            // Return
            return weaponToReturn;
        }
	}
}
