using Message.Common;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
	/// <summary>
	/// Get data from the Web administration SQL query pool.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageRunQuery: TMessage
	{
		/// <summary>
		/// Query ID.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int IdQuery;

		/// <summary>
		/// Set to null, will be the query.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public TMsgStructTable ResultTable;
	}
}
