/*
 * Applies a partial transform update to one unit. Each Set flag chooses which carried value is
 * written, and an unset flag leaves that part of the unit as it is.
 */
using Common.ODX;
using Common.World;
using Common.Geom;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetMatrix: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public bool SetPosition2D;
		[Common.ODX.ODX] public bool SetMasterPosition2D;
		[Common.ODX.ODX] public bool SetOrientation2D;
		[Common.ODX.ODX] public bool SetScale;
		[Common.ODX.ODX] public bool SetHorizontalSymetry;
		[Common.ODX.ODX] public bool SetVerticalSymetry;
		[Common.ODX.ODX] public TVector2D Position2D;
		[Common.ODX.ODX] public TVector2D Orientation2D;
		[Common.ODX.ODX] public double Scale;
		[Common.ODX.ODX] public bool HorizontalSymetry;
		[Common.ODX.ODX] public bool VerticalSymetry;
		[Common.ODX.ODX] public bool DoNotPropagate;

    	////////
		public TCommandSetMatrix(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				if (SetPosition2D) {
					// With DoNotPropagate, the position is written with the third argument false
					// and the current orientation. A carried Orientation2D is then ignored even if
					// SetOrientation2D is set.
					if (DoNotPropagate) {
						
						// To be able to change only the position, not the orientation
						unit.SetPositionOrientation(Position2D, unit.Orientation2D, false);
						
					} else if (SetOrientation2D) {
						// Position and orientation are written together in one call.
						unit.SetPositionOrientation(Position2D, Orientation2D);
					} else {
						unit.SetPositionOrientation(Position2D, unit.Orientation2D);
					}
				} else if (SetOrientation2D) {
					// An orientation-only update keeps the unit's current position.
					unit.SetPositionOrientation(unit.Position2D, Orientation2D);
				}
				// This uses the same Position2D field as the position update. If both flags are
				// set on a master unit, the vector is written twice.
				if (SetMasterPosition2D) {
					if (unit.IsMaster) {
						
						// Set the master position for the html5 client. To receive the master position, the slaves will need it, so keep it
						unit.SetPositionOrientation(Position2D, unit.Orientation2D, false);
						
					} else {
						// A non-master unit does not move; the value is only stored in its client
						// data.
						unit.UnitClientData.MasterPosition = Position2D;
					}
				}
				// Scale and the two symmetry flags do not depend on the position branches or on
				// each other.
				if (SetScale) {
					unit.Scale = Scale;
				}
				if (SetHorizontalSymetry) {
					unit.HorizontalSymetry = HorizontalSymetry;
				}
				if (SetVerticalSymetry) {
					unit.VerticalSymetry = VerticalSymetry;
				}
			}
		}
	}
}
