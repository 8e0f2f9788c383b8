/*
 * Builds a new group, with an optional name, from a fixed list of unit ids. IsValid fails on the
 * first id missing from the world, while GetGroup silently leaves out any missing id, so a group
 * can end up smaller than UnitList.
 */
using Common.Generic;
using Common.World;
using Common.ODX;
using Common.Base;
using Common.Unit;

namespace UnitTemplate.Common
{
	[ODXDoc(Name="Existing unit",Tip="Get an existing unit (only active units or not-neutral scenery).")]
	public class TGroupSelecter_Named : TGroupSelecter
	{
		[ODXConstraintIsUnitListWithAtLeastOneElement(Tip="Units.",UnitFilterType=typeof(UnitTemplate.CommandScript.TUnitFilterNotScenery))]
		[ODX]
		public TList<int> UnitList;
		
		[ODX]
		[ODXConstraintIsString(Tip="Name of NULL")]
		public string GroupName;
		
		public TGroupSelecter_Named()
			:base()
		{
			
		}
		
		/// <summary>
		/// Convenience constructor for a one-unit list.
		/// </summary>
		public TGroupSelecter_Named(int unitId)
			:base()
		{
			this.UnitList = new TList<int>();
			this.UnitList.Add(unitId);
		}
		
		public override TGroup GetGroup(TWorld world)
		{
			TGroup group = world.CreateNewEmptyGroup(GroupName);
			
			foreach(int id in UnitList)
			{
				if (world.UnitDico.ContainsKey(id))
					group.UnitList.Add(world.UnitDico[id]);
			}
			
			return group;
		}
		
		public override bool IsValid(TWorld world, out string error)
		{
			foreach(int id in UnitList)
			{
				if (!world.UnitDico.ContainsKey(id))
				{
					error = "Unknown unit with Id="+id+" in UnitList";
					return false;
				}
			}
			
			error = null;
			return true;
		}
	}
}
