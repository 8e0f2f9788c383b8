/*
 * Serializable update record: origin version id, new version id and number, timestamp and user id.
 */
using System;
using Common.Protocol;
using Common.ODX;

namespace Message.Common
{
	public class TMsgStructUpdate : TSuper
	{
		[ODX]
		public int IdVerOrigin;

		[ODX]
		public int IdVer;

		[ODX]
		public int Version;

		[ODX]
		public DateTime DateTime;

		[ODX]
		public int IdUser;

		public TMsgStructUpdate()
		{
		}

		public TMsgStructUpdate(int idVerOrigin)
		{
			IdVerOrigin = idVerOrigin;
		}

		public string VersionAsString(bool addIdVer)
		{
			// Version 3 with IdVer 42 gives "Version 3 (42)" when addIdVer is true, and "Version
			// 3" otherwise.
			if (addIdVer) {
				return "Version " + Version + " (" + IdVer + ")";
			} else {
				return "Version " + Version;
			}
		}
	}
}
