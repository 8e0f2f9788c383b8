/*
 * Message identifying a versioned item by id, version number, version id and directory id. The
 * four-argument constructor fills these fields in that order.
 */
using System;
using Common.ODX;
using Common.Protocol;

namespace Message.Common
{
	public class TMessageIdVerIdVer : TMessage
	{
		[ODX]
		public int Id;

		[ODX]
		public int Version;

		[ODX]
		public int IdVer;

		[ODX]
		public int IdDirectory;

		public TMessageIdVerIdVer () :
			base()
		{
		}

		public TMessageIdVerIdVer (int id, int version, int idVer, int idDirectory) :
			base()
		{
			Id = id;
			Version = version;
			IdVer = idVer;
			IdDirectory = idDirectory;
		}
	}
}
