/*
 * An atomic command that turns the current mobile's leef into a text leef through its view's
 * LeefFactory. It then sets Text with a colour built from the Alpha, Red, Green and Blue fields,
 * each bounded to 0..255 and passed to TColor in that order.
 */
using Common.Geom;
using Common.Helper;

using Common.Avatar;
using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.World;

using Client.Particle;
using Client.View;

namespace Client.CommandRendering {
	[ODXDoc(
		Name = "Set Text",
		Tip = "Set current hook as a text."
	)]
	public class TCommandText : TCommandAtomic {
		[ODX][ODXConstraintIsStringNotNull (Tip = "Text to display.")]
		public string Text;

		[ODX][ODXConstraintIsIntBorne (Min=0, Max=255, Tip = "Alpha.")]
		public int Alpha;
		[ODX][ODXConstraintIsIntBorne (Min = 0, Max = 255, Tip = "Red color.")]
		public int Red;
		[ODX][ODXConstraintIsIntBorne (Min = 0, Max = 255, Tip = "Green color.")]
		public int Green;
		[ODX][ODXConstraintIsIntBorne (Min = 0, Max = 255, Tip = "Blue color.")]
		public int Blue;

		public TCommandText() {
			}

		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TMobile mobile = contextGetter.Mobile;

			TView view = mobile.ViewAsSuper as TView;
			view.LeefFactory.ReplaceLeefWithLeefText_IFN (mobile);

			TLeefCommon leefCommon = mobile.LeefOrNull as TLeefCommon;
			leefCommon.SetText (Text, new TColor (Alpha, Red,Green,Blue));
			}
		}
	}
