/*
 * Describes one resource: an Id, a Name, an Icon number, and the IsStable and IsEditable flags.
 * The empty constructor leaves the defaults in place, and the other constructor sets all five
 * fields from its arguments.
 */
using Common.ODX;
using Common.Generic;

namespace Message.Map
{
	public class TMsgStructResource : TSuper
	{
	    [ODX]
		public int Id;

		[ODX]
		public string Name;

		[ODX]
		public bool IsStable;

		[ODX]
		public int Icon;

    	[ODX]
		public bool IsEditable;

    	public TMsgStructResource()
    	{
    	}

		public TMsgStructResource(int id, string name, bool isStable, int icon, bool isEditable)
		{
			Id = id;
			Name = name;
			IsStable = isStable;
			Icon = icon;
			IsEditable = isEditable;
		} // TMsgStructResource
	} // TMsgStructResource
}
