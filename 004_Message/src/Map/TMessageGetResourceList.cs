/*
 * Holds a list of resource records, each one a TMsgStructResource.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Map
{
	public class TMessageGetResourceList : TMessage
	{
		[ODX]
	    public TList<TMsgStructResource> ResourceList;

	} // TMessageGetResourceList
}
