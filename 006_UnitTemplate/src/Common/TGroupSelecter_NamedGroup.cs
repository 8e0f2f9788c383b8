/*
 * Returns the world group whose name equals GroupName, and creates an empty group with that name
 * when none matches. Because a missing group is created on demand, IsValid always succeeds.
 */
using Common.Generic;
using Common.World;
using Common.ODX;
using Common.Base;
using Common.Unit;

namespace UnitTemplate.Common
{
    [ODXDoc(Name="Named Group", Tip="Get an existing group by name.")]
	public class TGroupSelecter_NamedGroup : TGroupSelecter
	{
		[ODXConstraintIsStringNotNull(Tip="Name")]
		[ODX]
		public string GroupName;
		
		public TGroupSelecter_NamedGroup()
			:base()
		{
			
		}
		
		
		public override TGroup GetGroup(TWorld world)
		{
			TGroup ret = null;
			
			// The loop does not stop at a match, so when names are duplicated the last match in
			// enumeration order wins.
			foreach(TGroup g in world.GroupDico.Values)
			{
				if (g.Name==this.GroupName)
				{
					ret = g;
				}
			}
			
			if (ret==null)
				ret = world.CreateNewEmptyGroup(GroupName);
			
			return ret;
		}
		
		public override bool IsValid(TWorld world, out string error)
		{
			error = null;
			return true;
		}
	}
}
