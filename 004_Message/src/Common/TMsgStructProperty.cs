/*
 * Name and value pair: a string name with a TMsgStructVariant value, used as a tree property.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Common
{
	public class TMsgStructProperty : TSuper
	{
		[ODX]
		public string Name;

		[ODX]
		public TMsgStructVariant Value;

		public TMsgStructProperty ()
		{
		}
	}
}
