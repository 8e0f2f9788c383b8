/*
 * Root of the constant data: images, FX, sound and two campaign blocks, each required to be
 * non-null and to pass its own constraints. A static field holds one shared instance.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.Ressource
{
	public class TConst : TSuper
	{
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Images")]
		[ODX]
		public TConstImage Image;
		
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX")]
		[ODX]
		public TConstFX FX;

        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Sound")]
        public TConstSound Sound;

    	[ODX]
    	[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX", IsReadOnly = true)]
    	public TConstCampaign Campaign1;

		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX")]
		[ODX]
		public TConstCampaign Campaign2;

    	////////////////////////////////////
		private static TConst m_This = null;
		public static TConst GetSingleton() { return m_This; }
		/// <summary>
		/// Init overwrites the shared instance without any check, and GetSingleton returns null
		/// until Init has been called.
		/// </summary>
		public static void Init(TConst _const) { m_This = _const; }
		////////////////////////////////////

		public TConst()
		{
		}

		/// <summary>
		/// Only id 2 selects Campaign2; any other id, including 0 or a negative value, falls back
		/// to Campaign1.
		/// </summary>
		public TConstCampaign GetConstCampaign(int idCampaign)
		{
			return idCampaign == 2 ? Campaign2 : Campaign1;
		}
	} // TConst
}
