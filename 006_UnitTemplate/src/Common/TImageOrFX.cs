/*
 * Describes a unit's visual as either a static image or a looping FX behind one abstract
 * interface. IsImage tells which variant applies. The image variant reports its image id and its
 * reduce-definition flag, with an FX id of -1. The FX variant reports its FX id, with an image id
 * of -1 and the flag false.
 */
using Common.ODX;
using Common.Base;
using Common.CommandBase;

namespace UnitTemplate.Common
{
	public abstract class TImageOrFX : TSuper
	{
		public TImageOrFX()
			:base()
		{
			
		}
		
		
		/// <summary>
		/// In both variants, whichever id does not match IsImage is -1.
		/// </summary>
		public abstract bool IsImage{get;}
        public abstract int ImageIdVer{get;}
        public abstract bool DoNotReduceImageDefinition{get;}
        public abstract int FXIdVer{get;}
	}
	
	[ODXDoc(Name="Image",Tip="Static Image.")]
	public class TImageOrFX_Image : TImageOrFX
	{
		[ODXConstraintIsImage(Tip="Static Image.")]
		[ODX]
		public int Image;
		
		/// <summary>
		/// Exposed unchanged through DoNotReduceImageDefinition; the FX variant always reports
		/// false.
		/// </summary>
		[ODX]
		[ODXConstraintIsBoolean(Tip="Do not reduce image definition. BE CAREFUL: bad for performances!!!")]
		public bool DoNotReduceDefinition;
		
		
		public TImageOrFX_Image()
			:base()
		{
			
		}
		
		
		public override bool IsImage
		{
			get
			{
				return true;
			}
		}
		
		public override int ImageIdVer
		{
			get
			{
				return this.Image;
			}
		}
		
		
		public override bool DoNotReduceImageDefinition
		{
			get
			{
				return this.DoNotReduceDefinition;
			}
		}
        public override int FXIdVer
        {
            get { return -1; }
        }
	}
	
    [ODXDoc(Name="FX",Tip="FX, to create animated units.")]
	public class TImageOrFX_FX : TImageOrFX
	{
		[ODX]
		[ODXConstraintIsFXInfinite(Tip="FX to play.")]
		public int FX;
		
		public TImageOrFX_FX()
			:base()
		{
			
		}
		
		public override bool IsImage
		{
			get
			{
				return false;
			}
		}
		
		public override int ImageIdVer
		{
			get
			{
				return -1;
			}
		}
		
		public override bool DoNotReduceImageDefinition
		{
			get
			{
				return false;
			}
		}
		
		public override int FXIdVer
		{
			get
			{
				return this.FX;
			}
		}
	}
}
