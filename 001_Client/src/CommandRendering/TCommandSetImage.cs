/*
 * Turns the current mobile's leef into an image leef through its view's LeefFactory, then sets its
 * image and colour transform. The image id and the transform come from the constructor delegates
 * when given, otherwise from the Image and ColorTransform fields.
 */
using System;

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
		Name = "Set Image",
		Tip = "Set current hook as an Image."
	)]
	public class TCommandSetImage : TCommandAtomic {

		[ODX][ODXConstraintIsImage (Tip = "Image to set.")]
		public int Image;

		[ODX][ODXConstraintIsObjectNullOrConstraintOK (Tip = "Transform to apply to pixels.")]
		public TColorTransform ColorTransform;

		private Func<int> m_GetImageVerId;
		private Func<TColorTransform> m_GetColorTransformOrNull;

		public TCommandSetImage() {
			}

		public TCommandSetImage(Func<int> getImageVerId, Func<TColorTransform> getColorTransformOrNull) {
			m_GetImageVerId = getImageVerId;
			m_GetColorTransformOrNull = getColorTransformOrNull;
			}

		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TMobile mobile = contextGetter.Mobile;

			TView view = mobile.ViewAsSuper as TView;
			view.LeefFactory.ReplaceLeefWithLeefImage_IFN (mobile, false);

			TLeefCommon leefCommon = mobile.LeefOrNull as TLeefCommon;

			int image;
			if (m_GetImageVerId != null) {
				image = m_GetImageVerId ( );
				}
			else {
				image = Image;
				}

			TColorTransform colorTransform = this.ColorTransform;
			// A set delegate wins even when it returns null, which then means no transform.
			if (m_GetColorTransformOrNull != null) {
				colorTransform = m_GetColorTransformOrNull ( );
				}

			if (colorTransform != null) {
				// Without People, the transform is paired with an all-zero ARGB colour instead of
				// the people colour; a null transform gets the same all-zero colour.
				if (mobile.People == null) {//structure or punch
					leefCommon.SetImage (image, colorTransform, TColor.FromArgb (0, 0, 0, 0));
					}
				else {
					leefCommon.SetImage (image, colorTransform, contextGetter.Mobile.People.Color);
					}
				}
			else {
				leefCommon.SetImage (image, null, TColor.FromArgb (0, 0, 0, 0));
				}
		}
	}
}
