/*
 * Creates a new named group and fills it by spawning units for a chosen faction at a tag unit's
 * position. GetGroup expands each type-and-quantity entry into one unit type id and one kill count
 * per unit, optionally adjusting kills for map difficulty. It then hands both parallel lists and
 * the new group to the spawn helper. IsValid checks that the location id exists and is a tag, and
 * that the faction id exists.
 */
using Common.Base;
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.Generic;
using Common.Geom;
using UnitTemplate.UnitType;
using UnitTemplate.Helper;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Create Group", Tip = "Define and create a new unit list.")]
	public class TGroupSelecter_Create : TGroupSelecter
	{
		[ODX]
		[ODXConstraintIsListNotEmptyAndConstraintOK(Tip="Units to create.")]
		public TList<TAbstractUnitTypeQuantity> UnitTypeQuantityList;
		
		[ODXConstraintIsUnitNotNull(Tip="Location to create units.",UnitFilterType=typeof(UnitTemplate.CommandScript.TUnitFilterTag))]
		[ODX]
		public int Location;
		
		[ODX]
		[ODXConstraintIsPeopleNotNull(Tip="Unit Faction.")]
		public int People;
		
		[ODX]
		[ODXConstraintIsString(Tip="Name of NULL")]
		public string GroupName;
		
		[ODXConstraintIsBoolean(Tip="Adjust kills with map difficulty")]
		[ODX]
		public bool UseMapDifficultyBonus;
		
		public TGroupSelecter_Create()
			:base()
		{
		}
		
		public override TGroup GetGroup(TWorld world)
		{
			TODX.GetSingleton().ODXDatabase.GetObject<TUnitTypeSpawner>("/UTV/Spawner");
			
			// Reads Location straight from the dictionary and relies on the same id having passed
			// IsValid.
			TUnit unit = world.UnitDico[Location];
			
			TList<int> unittypelist = new TList<int>();
			TList<int> killslist = new TList<int>();
			
			// An entry with quantity 3 appends three unit type ids and three kill counts, keeping
			// both lists the same length and in step.
			foreach(TAbstractUnitTypeQuantity u in UnitTypeQuantityList)
			{
				for(int ind=0;ind<u.GetQuantity();ind++)
				{
					unittypelist.Add(u.GetUnitType(world));
					if (UseMapDifficultyBonus)
						killslist.Add(THelperSpawnFromServer.AdjustKillsWithMapDifficulty(u.Kills,world));
					else
						killslist.Add(u.Kills);
				}
			}
			
			TGroup group = world.CreateNewEmptyGroup(GroupName);
			
			// Passes the freshly created group to the spawn helper and then returns that same
			// group.
			THelperSpawnFromServer.SpawnUnit(world,world.GetPeopleFromId(People),unit.Position2D,new TVector2D(1,0) , 1f, unittypelist,killslist,null,group,null,3);
			
			return group;
		}
		
		public override bool IsValid(TWorld world, out string error)
		{
			TUnit unit;
			if (!world.UnitDico.TryGetValue(Location,out unit))
			{
				error = "Unknown Location with Id="+Location;
				return false;
			}
			
			if (!(unit.UnitType is UnitTemplate.UnitType.TUnitTemplateBalise))
			{
				error = "Location with Id="+Location+" is not a Tag";
				return false;
			}
			
			if (world.GetPeopleFromId(People)==null)
			{
				error = "Unknown Faction Id="+People;
				return false;
			}
			
			error = null;
			return true;
		}
	}
}
