/*
 * An atomic command holding two editor-set angles for rotation around X and Y, each bounded to
 * -90..90 degrees. It overrides nothing, so running it does whatever TCommandAtomic does.
 */
using Common.Geom;
using Common.Helper;

using Common.Avatar;
using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.World;

namespace Client.CommandRendering {
	[ODXDoc(
		Name = "Rotate 3D Hook",
		Tip = "Fake 3D visual effect."
	)]
	public class TCommandRotate3D : TCommandAtomic {
		[ODX][ODXConstraintIsDoubleBorne (Min = -90, Max = 90, Tip = "Rotation around X.")]
		public double RotationXInDegrees;
		[ODX][ODXConstraintIsDoubleBorne (Min = -90, Max = 90, Tip = "Rotation around Y.")]
		public double RotationYInDegrees;

		public TCommandRotate3D () {
			}
		}
	}
