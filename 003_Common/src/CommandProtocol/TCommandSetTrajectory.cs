using Common.ODX;
using Common.World;
using Common.Delaunay;
using Common.Unit;
using Common.RealTime;
using Common.Geom;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetTrajectory: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public bool SetTrajectory;
		[Common.ODX.ODX] public bool SetPause;
		// SetTrajectory
		[Common.ODX.ODX] public bool IsStartPause;
		[Common.ODX.ODX] public TSaveTrajectory Trajectory;
		[Common.ODX.ODX] public double TimeLost;
		// SetPause
		[Common.ODX.ODX] public TVector2D PausePosition;
		[Common.ODX.ODX] public TVector2D PauseOrientation;
		[Common.ODX.ODX] public double StartPauseTime;
		// Both
		[Common.ODX.ODX] public bool IsPuppet;
		
    	////////
		public TCommandSetTrajectory(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// Slave masters only take puppet changes; any other unit takes both normal and
				// puppet changes.
				if (IsPuppet || !unit.IsSlaveMaster) {
					
					// SetTrajectory wins over SetPause when both are true. A null Trajectory
					// clears the selected trajectory.
					if (SetTrajectory){// Start or End Trajectory
						
						if (Trajectory != null) {
							TTrajectory trajectory = Trajectory.Load();
							if (IsPuppet) {
								unit.PuppetTrajectory = trajectory;
							} else {
								unit.Trajectory = trajectory;
							}
						} else {
							if (IsPuppet) {
								unit.PuppetTrajectory = null;
							} else {
								unit.Trajectory = null;
							}
						}

					} else if (SetPause) {// Start a Pause or End Pause
						
						unit.SetTrajectoryPause_IFP(IsPuppet, IsStartPause, TimeLost, StartPauseTime);
						
						// Only starting a pause snaps the unit to PausePosition and
						// PauseOrientation.
						if (IsStartPause) {
							// If Start or End a Pause, to avoid a small shift due to float diff of simple.Java and .CS, we set here the position and orientation to the HtmlClient
							// The html5 client will not see this value, so they don't know the exact simulation position
						unit.SetPositionOrientation(PausePosition, PauseOrientation, false);
						}
					}
				}
			}
		}
	}
}
