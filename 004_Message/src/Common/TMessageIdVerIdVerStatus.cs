/*
 * Extends TMessageIdVerIdVer with an integer status. The five-argument constructor passes the
 * first four values to the base constructor.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.Common
{
	public class TMessageIdVerIdVerStatus : TMessageIdVerIdVer
	{
		[ODX]
		public int Status;

		public TMessageIdVerIdVerStatus () :
			base()
		{
		}

		public TMessageIdVerIdVerStatus (int id, int version, int idVer, int idDirectory, int status) :
			base(id, version, idVer, idDirectory)
		{
			Status = status;
		}
	}
}
