/*
 * A non-atomic command of unknown duration, scheduled in the AI phase. It carries a resource
 * loader and an artifact id, both fixed at construction, and creates a
 * TRuntimeCmdWaitArtifactLoaded, which does the actual waiting.
 */
using Common.CommandBase;
using Common.World;
using Common.Avatar;
using Common.RealTime;

namespace Client.Loader {
	public class TCommandWaitArtifactLoaded : TCommand {

		public readonly IRessourceLoaderClient RessourceLoaderClient;
		public readonly int IdArtifact;

		public TCommandWaitArtifactLoaded (IRessourceLoaderClient ressourceLoaderClient, int idArtifact) {
			RessourceLoaderClient = ressourceLoaderClient;
			IdArtifact = idArtifact;
			}

		public override TRuntimeCmd CreateRuntimeCmd ( ) {
			return new TRuntimeCmdWaitArtifactLoaded (this);
			}

		public override TSchedulerPhase SchedulerPhase (IContextGetter contextGetter) {
			return contextGetter.World.Scheduler.PhaseAI;
			}


		public override bool IsAtomic {
			get {
				return false;
				}
			}

		public override TTimeInterval GetScheduleData () {
			return TTimeInterval.CreateUnknown ( );
		}
		}
	}
