using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
	/// <summary>
	/// Used only by WebTools; return list of available queries.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageGetQueryList: TMessage
	{
		/// <summary>
		/// Returned data, null in sending; filled with one Id/Name/Titles entry per available
		/// query.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public TList<TMsgStructQuery> QueryList;
	}
}
