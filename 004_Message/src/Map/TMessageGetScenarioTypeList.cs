/*
 * Holds the list of scenario types, each with an id, a name and a class name.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageGetScenarioTypeList : TMessage
	{
		[ODX]
		public TList<TMsgStructScenarioType> ScenarioTypeList;

    } // TMessageGetScenarioTypeList
}
