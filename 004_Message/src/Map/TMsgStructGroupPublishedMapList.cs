/*
 * One group's id and name together with its published maps; the parameterless constructor leaves
 * GroupPublishedMapList null.
 */
using Common.Generic;
using Common.ODX;

namespace Message.Map
{
	public class TMsgStructGroupPublishedMapList : TSuper
	{
	    [ODX]
		public int GroupId;

		[ODX]
		public string GroupName;

    	[ODX]
		public TList<TMsgStructPublishedMap> GroupPublishedMapList;

    	public TMsgStructGroupPublishedMapList()
    	{}
	} // TMsgStructGroupPublishedMapList
}
