/*
 * Blend strategies for drawing a source image zone into a destination bitmap zone. Each concrete
 * mode forwards to the matching blit on TBitmapCommon and passes a white tint whose alpha fades as
 * proportionDone grows. The ODXDoc attributes give each mode a display name and tip.
 */
namespace Client.Particle {
	using Common.Base;
	using Common.Generic;
	using Common.Geom;
	using Common.Lib;
	using Common.ODX;
	using Client.Bitmap;

	/// <summary>
	/// Has no state; subclasses differ only in which blit they call.
	/// </summary>
	public abstract class TBlendMode : TSuper {

		/// <summary>
		/// proportionDone sets the fade through GetProportionColor: 0 draws at full alpha and 1 at
		/// zero alpha.
		/// </summary>
		public abstract void Blend (TBitmapCommon destImage, TRect destZone, TImage srcImage, TRect srcZone, double proportionDone);

		public TBlendMode () {
		}

		/// <summary>
		/// Alpha is 255 scaled by the remaining proportion and truncated: 0 gives 255, 0.5 gives
		/// 127 and 1 gives 0. RGB stays white, so only opacity changes.
		/// </summary>
		protected TColor GetProportionColor (double proportionDone) {
			TColor colorWithAlpha = new TColor(255, 255, 255, 255);
			colorWithAlpha.A = (byte)((1 - proportionDone) * colorWithAlpha.A);
			return colorWithAlpha;
		}
	}

	[ODXDoc(Name = "Alpha", Tip = "Alpha blending uses the alpha channel to combine the source and destination.")]
	public class TBlendModeAlpha : TBlendMode {
		public TBlendModeAlpha () {
		}

		public override void Blend (TBitmapCommon destImage, TRect destZone, TImage srcImage, TRect srcZone, double proportionDone) {
			destImage.BlitAlpha(destZone, srcImage, srcZone, GetProportionColor(proportionDone));
		}
	}

	[ODXDoc(Name = "Additive", Tip = "Additive blending adds the colors of the source and the destination.")]
	public class TBlendModeAdditive : TBlendMode {
		public TBlendModeAdditive () {
		}

		public override void Blend (TBitmapCommon destImage, TRect destZone, TImage srcImage, TRect srcZone, double proportionDone) {
			destImage.BlitAdditive(destZone, srcImage, srcZone, GetProportionColor(proportionDone));
		}
	}

	[ODXDoc(Name = "Subtractive", Tip = "Subtractive blending subtracts the source color from the destination.")]
	public class TBlendModeSubtractive : TBlendMode {
		public TBlendModeSubtractive () {
		}

		public override void Blend (TBitmapCommon destImage, TRect destZone, TImage srcImage, TRect srcZone, double proportionDone) {
			destImage.BlitSubtractive(destZone, srcImage, srcZone, GetProportionColor(proportionDone));
		}
	}

	[ODXDoc(Name = "Mask", Tip = "Uses the source color as a mask.")]
	public class TBlendModeMask : TBlendMode {
		public TBlendModeMask () {
		}

		public override void Blend (TBitmapCommon destImage, TRect destZone, TImage srcImage, TRect srcZone, double proportionDone) {
			destImage.BlitMask(destZone, srcImage, srcZone, GetProportionColor(proportionDone));
		}
	}

	[ODXDoc(Name = "Multiply", Tip = "Multiplies the source color with the destination color.")]
	public class TBlendModeMultiply : TBlendMode {
		public TBlendModeMultiply () {
		}

		public override void Blend (TBitmapCommon destImage, TRect destZone, TImage srcImage, TRect srcZone, double proportionDone) {
			destImage.BlitMultiply(destZone, srcImage, srcZone, GetProportionColor(proportionDone));
		}
	}

	[ODXDoc(Name = "None", Tip="No blending just copies the pixels from the source.")]
	public class TBlendModeNone : TBlendMode {
		public TBlendModeNone () {
		}

		/// <summary>
		/// The fade color is still passed, so BlitNone decides whether it affects the copy.
		/// </summary>
		public override void Blend (TBitmapCommon destImage, TRect destZone, TImage srcImage, TRect srcZone, double proportionDone) {
			destImage.BlitNone(destZone, srcImage, srcZone, GetProportionColor(proportionDone));
		}
	}
}
