/*
 * An atomic command that evaluates NumberGetter in the current context. It applies that number as
 * both the X and Y scale through SetScale on the mobile's local-to-parent matrix.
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
		Name = "Scale Dynamic",
		Tip = "Scale current Hook from it's parent."
	)]
	public class TCommandScaleDynamic : TCommandAtomic {
		[ODX][ODXConstraintIsObjectNotNullAndConstraintOK (Tip = "Target scale")]
		public TNumberGetter NumberGetter;

		public TCommandScaleDynamic () {
			}

		public override void ExecuteAtomic (IContextGetter contextGetter) {
			double scale = NumberGetter.GetNumber(contextGetter);
			contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetScale (new TVector2D(scale, scale));
			}
		}
	}
