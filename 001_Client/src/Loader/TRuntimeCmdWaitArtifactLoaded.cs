/*
 * The runtime side of the artifact wait. Run asks the loader for the artifact, passing itself as
 * the IOnArtifactLoaded callback, and kills itself if the artifact comes back at once.
 * OnArtifactLoaded kills it for any id.
 */
using Common.CommandBase;
using Common.Avatar;
using Common.World;

namespace Client.Loader {
	public class TRuntimeCmdWaitArtifactLoaded : TRuntimeCmd, IOnArtifactLoaded {
		public TRuntimeCmdWaitArtifactLoaded (TCommand command) : base (command) {
			}

		public override void Run (IContextGetter contextGetter) {
			TCommandWaitArtifactLoaded command = Command as TCommandWaitArtifactLoaded;
            TArtifact artifact = (Command as TCommandWaitArtifactLoaded).RessourceLoaderClient.GetArtifact_IFP (command.IdArtifact, this);
			if (artifact != null) {
				Kill ( );
				}
			}

		public void OnArtifactLoaded (int idArtifact) {
			Kill ( );
			}
		}
	}
