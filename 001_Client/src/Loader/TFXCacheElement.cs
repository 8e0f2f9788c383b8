/*
 * A cache entry that adds a read-only command and an image IdVer to the base identity fields, both
 * set once in the constructor.
 */
using Common.CommandBase;

namespace Client.Loader {
	public class TFXCacheElement : TCacheElement {

		private TCommand m_Command;

		public readonly int IdImageVer;

		public TCommand Command {
			get {
				return m_Command;
				}
			}

		public TFXCacheElement (int idVer, int id, int version, TCommand command, string name, string keyWords, int idUser, int idImageVer) : base (idVer, id, version, name, keyWords, idUser) {
			m_Command = command;
			IdImageVer = idImageVer;
			}
		}
	}
