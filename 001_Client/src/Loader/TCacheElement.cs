/*
 * A base cache entry holding read-only identity data, where a null name or keyword string is
 * stored as empty. VersionAsString formats Id 12, Version 3 and IdVer 45 as "12.3   (45)", or as
 * "12.3" without the IdVer.
 */
using System;

using Common.Avatar;
using Common.CommandBase;

namespace Client.Loader {
	public class TCacheElement : TSuper {

		public readonly int IdVer;

		public readonly int Id;
		public readonly int Version;

		public readonly string Name;
		public readonly string KeyWords;

		public readonly int IdUser;

		public TCacheElement (int idVer, int id, int version, string name, string keyWords, int idUser) {
			IdVer = idVer;

			Id = id;
			Version = version;

			Name = name;
			KeyWords = keyWords;
			if (Name == null) {
				Name = "";
				}
			if (KeyWords == null) {
				KeyWords = "";
				}

			IdUser = idUser;
			}

		public string VersionAsString (bool addIdVer) {
			if (addIdVer) {
				return Id + "." + Version + "   (" + IdVer + ")";
				}
			return Id + "." + Version;
			}
		}
	}
