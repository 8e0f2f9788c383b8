/*
 * Defines actions run on the master when a unit dies, chiefly spawning units at the dead unit's
 * position. The spawn action first rolls against ProbabilityPercent, then picks one weighted unit
 * list. It expands that list into parallel type and kill lists and spawns them for the faction
 * chosen by the overridable GetPeople_IFP: the dead unit's own, faction id 1, or the killer's.
 */
using Common.Generic;
using Common.ODX;
using Common.Unit;
using UnitTemplate.Helper;
using Common.Geom;
using Common.World;

namespace UnitTemplate.Common
{
	public abstract class TPostDeathAction : TSuper
	{
		public TPostDeathAction()
			:base()
		{
			
		}
		
		public abstract void DoItOnMaster(TUnit deadUnit);
	}

	/// <summary>
	/// One weighted choice: a unit list and its share, in percent, of the spawn outcomes.
	/// </summary>
	public class TUnitTypeQuantityListAndProbability : TSuper
	{
		[ODX]
		[ODXConstraintIsListNotEmptyAndConstraintOK(Tip="Units to create.")]
		public TList<TAbstractUnitTypeQuantity> UnitTypeQuantityList;
		
		[ODXConstraintIsDoubleBorne(Tip="Probability percent.",Min=0.01,Max=100)]
		[ODX]
		public double Probability;
	}

    [ODXDoc(Name = "Spawn a friend unit", Tip = "Spawn a friend unit.")]
	public class TPostDeathAction_SpawnFriendUnit : TPostDeathAction
	{
		[ODX]
		[ODXConstraintIsListNotEmptyAndConstraintOK(Tip="Units to create with probability.")]
		public TList<TUnitTypeQuantityListAndProbability> UnitTypeProbabilityAndQuantityList;
		
		[ODXConstraintIsIntBorne(Min=1,Max=100,Tip="Probability to spawn something.")]
		[ODX]
		public int ProbabilityPercent;
		
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk(out string error)
		{
			double somme = 0;
			foreach(TUnitTypeQuantityListAndProbability u in UnitTypeProbabilityAndQuantityList)
			{
				somme += u.Probability;
			}
			
			if (somme>100.01 || somme<99.99)
			{
				error = "Total percent should be 100 but is "+somme;
				return false;
			}
			
			error = null;
			return true;
		}
		
		public TPostDeathAction_SpawnFriendUnit()
			:base()
		{
			
		}
		
		/// <summary>
		/// Returns null when the first roll exceeds ProbabilityPercent. Otherwise it draws val
		/// between 0 and 100 and walks the cumulative weights. With weights 30 and 70 and val 45,
		/// the running sum 30 is not above 45 but 100 is, so the second list is chosen.
		/// </summary>
		private TList<TAbstractUnitTypeQuantity> PickRandomOrNull()
		{
			if (RandomIntBetweenZeroAnd(100)<=ProbabilityPercent)
			{
				double val = RandomDoubleBetweenZeroAndOne()*100;
				
				double somme = 0;
				foreach(TUnitTypeQuantityListAndProbability u in UnitTypeProbabilityAndQuantityList)
				{
					somme += u.Probability;
					
					if (somme>val)
					{
						return u.UnitTypeQuantityList;
					}
				}
				
				// Reached when rounding leaves the cumulative total at or below val, for example
				// weights summing to 99.99 with val 99.995; the last entry takes that remainder.
				return UnitTypeProbabilityAndQuantityList[UnitTypeProbabilityAndQuantityList.Count-1].UnitTypeQuantityList;
			}
			
			return null;
		}
		
		public override void DoItOnMaster(TUnit deadUnit)
		{
			TList<TAbstractUnitTypeQuantity> list = PickRandomOrNull();
			
			if (list!=null)
			{
				TList<int> unittypelist = new TList<int>();
				TList<int> killslist = new TList<int>();
				
				foreach(TAbstractUnitTypeQuantity u in list)
				{
					for(int ind=0;ind<u.GetQuantity();ind++)
					{
						int type = u.GetUnitType(deadUnit.World);
						if (type>0)	// not ignore
						{
							unittypelist.Add(type);
							killslist.Add(u.Kills);
						}
					}
				}
				
				// A null faction, which the killer variant returns when there is no killer, means
				// nothing is spawned.
				TPeople people = this.GetPeople_IFP(deadUnit);
				
				if (people!=null)
					THelperSpawnFromServer.SpawnUnit(deadUnit.World,people,deadUnit.Position2D, new TVector2D(1,0), 1f, unittypelist,killslist,null,null,null,3);
			}
		}
		
		/// <summary>
		/// Chooses the spawn faction; each subclass overrides only this step.
		/// </summary>
		protected virtual TPeople GetPeople_IFP(TUnit deadUnit)
		{
			return deadUnit.People;
		}
	}

    [ODXDoc(Name = "Spawn a neutral unit", Tip = "Spawn a neutral unit.")]
	public class TPostDeathAction_SpawnNeutralUnit : TPostDeathAction_SpawnFriendUnit
	{
		public TPostDeathAction_SpawnNeutralUnit()
			:base()
		{
			
		}
		
		protected override TPeople GetPeople_IFP(TUnit deadUnit)
		{
			// Looks up faction id 1 in the dead unit's world.
			return deadUnit.World.GetPeopleFromId(1);
		}
	}
	
    [ODXDoc(Name = "Spawn a unit of killer's faction", Tip = "Spawn a unit of killer's faction.")]
	public class TPostDeathAction_SpawnKillerFactionUnit : TPostDeathAction_SpawnFriendUnit
	{
		public TPostDeathAction_SpawnKillerFactionUnit()
			:base()
		{
			
		}
		
		protected override TPeople GetPeople_IFP(TUnit deadUnit)
		{
			if (deadUnit.KillerPeopleOrNull!=null)
				return deadUnit.KillerPeopleOrNull;
			
			return null;
		}
	}
}
