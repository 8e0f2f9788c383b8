/*
 * Provides unit conditions configured through ODX fields, each answering IsTrue for a single unit.
 * The AND, OR and NOT combinators wrap other conditions and call their IsTrue on the same unit, so
 * a tree of conditions is evaluated recursively. The leaf tests check the unit's level, an
 * avatar's weapon level and weapon category, and the unit's percentage of life or mana. When a
 * leaf test does not apply to a unit (not an avatar, no life, no mana), it returns a configured
 * bool or follows a fixed rule.
 */
using Common.Avatar;
using Common.Unit;
using Common.World;
using Common.ODX;
using Common.CommandBase;
using Common.ODX;
using Common.Helper;
using Message.Ressource;
using Common.Generic;
using UnitTemplate.ScenarioType;
using UnitTemplate.UnitType;
using Common.CommandIA;
using Common.CommandIAClient;



namespace UnitTemplate.Skill
{
	#region And

	[ODXDoc(Name="AND", Tip="Test two conditions, both of them must be TRUE.")]
	public class TConditionOnUnitAnd : TConditionOnUnit
	{
		#region Constructor

		public TConditionOnUnitAnd() :
			base()
		{
        }

		#endregion

		#region ODX

        /// <summary>
        /// Marked by its ODX constraint as required; a null child throws when IsTrue reaches it.
        /// </summary>
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "First condition.")]
        [ODX]
		public TConditionOnUnit Condition1;

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Second condition.")]
        [ODX]
        public TConditionOnUnit Condition2;
		
		#endregion

		#region Method

		public override bool IsTrue(TUnit unit)
		{
			// C# && short-circuits, so Condition2 is not evaluated when Condition1 is false.
			return (Condition1.IsTrue(unit) && Condition2.IsTrue(unit));
		}

		#endregion
	}
	#endregion

	#region Or

	[ODXDoc(Name="OR", Tip="Test two conditions, at least one of them must be TRUE.")]
	public class TConditionOnUnitOr : TConditionOnUnit
	{
		#region Constructor

		public TConditionOnUnitOr() :
			base()
		{
        }

		#endregion

		#region ODX

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "First condition.")]
        [ODX]
		public TConditionOnUnit Condition1;

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Second condition.")]
        [ODX]
        public TConditionOnUnit Condition2;
		
		#endregion

		#region Method

		public override bool IsTrue(TUnit unit)
		{
			// C# || short-circuits, so Condition2 is evaluated only when Condition1 is false.
			return (Condition1.IsTrue(unit) || Condition2.IsTrue(unit));
		}

		#endregion
	}
	#endregion

	#region Not

	[ODXDoc(Name="NOT", Tip="Reverse condition.")]
	public class TConditionOnUnitNot : TConditionOnUnit
	{
		#region Constructor

		public TConditionOnUnitNot():
			base()
		{
        }
		
		public TConditionOnUnitNot(TConditionOnUnit condition):
			this()
		{
			Condition = condition;
        }

		#endregion

		#region ODX

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Condition to reverse.")]
        [ODX]
		public TConditionOnUnit Condition;
		
		#endregion

		#region Method

		public override bool IsTrue(TUnit unit)
		{
			// Negates the wrapped result; Condition must be set, otherwise the call throws.
			return (!Condition.IsTrue(unit));
		}

		#endregion
	}
	#endregion

	#region Practice Level Condition
	[ODXDoc(Name="Minimum Level Required", Tip="Minimum Level Required.")]
	public class TConditionOnUnitMinimumLevelRequired : TConditionOnUnit
	{

		/// <summary>
		/// Zero disables the requirement, as IsTrue shows.
		/// </summary>
		[ODXConstraintIsIntPositiveOrZero(Tip="Unit needs to be this level at least to use skill.")]
		[ODX]
		public int MinimumLevel;
		
		public TConditionOnUnitMinimumLevelRequired() :
			base()
		{
        }
		
		public override bool IsTrue(TUnit unit)
		{
			// Zero passes without looking up the level. Otherwise, with MinimumLevel 3, a unit at
			// level 2 fails and a unit at level 3 passes.
			if(MinimumLevel == 0)
			{
				return(true);
			}
            else if (THelperLevel.GetLevel(unit) < MinimumLevel)
			{
				return(false);
			}
			
			return(true);
		}
		
	}
	#endregion
	
	#region Minimum Weapon Level Condition
	[ODXDoc(Name="Minimum Weapon Level Required", Tip="Minimum Weapon Level Required on current weapon.")]
	public class TConditionOnUnitMinimumWeaponLevelRequired : TConditionOnUnit
	{
		
		#region ODX
		
		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip="Unit needs to be this weapon level at least to use skill.")]
		public int MinimumLevel;
		
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Weapon XP Category")]
	    public TWeaponXPCategory WeaponXPCategory;
		
		#endregion
		
		#region Constructor

		public TConditionOnUnitMinimumWeaponLevelRequired() :
			base()
		{
        }
		
		#endregion
		
		#region Methods
		public override bool IsTrue(TUnit unit)
        {
            // For avatars, the XP stored for the configured weapon category is turned into a level
            // by the unit's caracteristics and compared with MinimumLevel.
            if (unit.UnitType.IsAvatar() == true)
            {
                TCaracteristics caracteristics = THelperAvatar.GetCaracteristics(unit);
                int xp = WeaponXPCategory.GetXP(caracteristics);
                int level = caracteristics.GetLevel(xp);
                if (level < MinimumLevel)
                {
                    return(false);
                }
                return (true);
            }
            else
            {
                // A non-avatar has no weapon level to compare, so it passes only when no level is
                // required.
                if (MinimumLevel == 0)
                {
                    return (true);
                }
                return (false);
            }
        }
		#endregion
		
	}
	#endregion
	
	#region Avatar Weapon Type Condition
	[ODXDoc(Name="Avatar Current Weapon XP Category", Tip="Test the XP type of Avatar's current weapon.")]
	public class TConditionOnUnitCurrentWeaponType : TConditionOnUnit
	{
		#region ODX
		
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Weapon XP Category")]
	    public TWeaponXPCategory WeaponXPCategory;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "If unit is not an Avatar, this will be the result")]
        public bool ResultIfUnitIsNotAnAvatar;
		
		#endregion
		
		#region Constructor
		
		public TConditionOnUnitCurrentWeaponType() :
			base()
		{
        }
        
        public TConditionOnUnitCurrentWeaponType(TWeaponXPCategory weaponXPCategory) :
        	this()
        {
        	WeaponXPCategory = weaponXPCategory;
        }
		
		#endregion
		
		#region Methods
		public override bool IsTrue(TUnit unit)
        {
			//if unit is an avatar
			if(unit.UnitType.IsAvatar() == true)
			{
				TWeapon weapon;
				TWeaponXPCategory xpCategory;
				TWeaponGraphicCategory graphicCategory;
				
				(unit.UnitType as TUnitTemplateAvatar).GetFinalWeaponAllInfo(unit, out weapon, out xpCategory, out graphicCategory);
				
				// A null category from GetFinalWeaponAllInfo is treated as having no weapon, and
				// the condition fails.
				if (xpCategory == null)
				{
					//no weapon
					return(false);
				}
				else
				{
					//if xp category is same as required xp category
					return (xpCategory.GetType()==WeaponXPCategory.GetType());
				}
			}
			else
			{
				// Non-avatars skip the weapon lookup and return the configured fallback.
				return(ResultIfUnitIsNotAnAvatar);
			}
        }
		#endregion
		
	}
	#endregion
	
	#region Unit PV
	[ODXDoc(Name="Unit has enough Life", Tip="Test the Life of Unit.")]
	public class TConditionOnUnitPV : TConditionOnUnit
	{
		#region ODX
		/// <summary>
		/// Expressed in percent from 0.1 to 100, not as a fraction, because IsTrue scales the ratio
		/// by 100 before comparing.
		/// </summary>
		[ODX]
		[ODXConstraintIsDoubleBorne(Tip="Returns TRUE if unit percent life in greater than or equal MinPercentLife", Min=0.1, Max=100d)]
		public double MinPercentLife;
		
		[ODX]
        [ODXConstraintIsBoolean(Tip = "If unit is not destructible, this will be the result")]
        public bool ResultIfUnitIsNotDestructible;
		#endregion
		
		#region Constructor

		public TConditionOnUnitPV() :
			base()
		{
        }
		
		/// <summary>
		/// Sets only the threshold; ResultIfUnitIsNotDestructible keeps its default of false.
		/// </summary>
		public TConditionOnUnitPV(double minPercentLife) :
			this()
		{
			MinPercentLife = minPercentLife;
		}

		#endregion
		
		#region Methods
		public override bool IsTrue(TUnit unit)
        {
            if (THelperPV.HasPV(unit) == true)
            {
                // 30 PV out of 120 gives 0.25, times 100 is 25, which passes for MinPercentLife 25
                // but not for 25.5.
                double percentLifeUnit = (double)THelperPV.GetPV(unit) / (double)THelperPV.GetPVMax(unit);
                return (percentLifeUnit * 100.0 >= MinPercentLife);
            }
            // Units without PV get the configured fallback instead of a ratio.
            return (ResultIfUnitIsNotDestructible);
        }
		#endregion
	}
	
	#endregion
	
	#region Unit Mana
	[ODXDoc(Name="Unit has enough Mana", Tip="Test the Mana of Unit.")]
	public class TConditionOnUnitMana : TConditionOnUnit
	{
		#region ODX
		[ODX]
        [ODXConstraintIsDoubleBorne(Tip = "Returns TRUE if unit percent mana in greater than or equal MinPercentMana", Min = 0.1, Max = 100d)]
		public double MinPercentMana;
		
        [ODX]
		[ODXConstraintIsBoolean(Tip="If unit does not have Mana, this will be the result")]
		public bool ResultIfUnitDoesNotHaveMana;
		#endregion
		
		#region Constructor

		public TConditionOnUnitMana() :
			base()
		{
        }

		#endregion
		
		#region Methods
        public override bool IsTrue(TUnit unit)
        {
            if (THelperMana.HasMana(unit))
            {
                // 45 mana out of 60 gives 0.75, times 100 is 75, which passes for MinPercentMana
                // 75 and below.
                double percentManaUnit = (double)THelperMana.GetMana(unit) / (double)THelperMana.GetManaMax(unit);
                return (percentManaUnit * 100.0 >= MinPercentMana);
            }
            // Units without mana get the configured fallback.
            return (ResultIfUnitDoesNotHaveMana);
        }
		#endregion
	}
	
	#endregion
	
}
