/*
 * Describes one scenario type by Id, Name and ClassName. The second constructor sets all three
 * fields; the empty one leaves them null or zero.
 */
using Common.Generic;
using Common.ODX;

namespace Message.Map
{
	public class TMsgStructScenarioType : TSuper
	{
	    [ODX]
		public int Id;

		[ODX]
		public string Name;

    	[ODX]
		public string ClassName;

    	public TMsgStructScenarioType()
    	{
    	}

		public TMsgStructScenarioType(int id, string name, string className)
		{
			Id = id;
			Name = name;
			ClassName = className;
		} // TMsgStructScenarioType
	} // TMsgStructScenarioType
}
