/*
 * Image constants grouped by area: in-game GUI, out-game GUI, mouse, unit, editor and scenario.
 * Each group must be non-null and pass its own constraints.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Ressource
{
	public class TConstImage : TSuper
	{
		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "_")]
		public TConstImageInGameGUI InGameGUI;

		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "_")]
		[ODX]
		public TConstImageOutGameGUI OutGameGUI;

		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "_")]
		public TConstImageMouse Mouse;

		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "_")]
		public TConstImageUnit Unit;

		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "_")]
		public TConstImageEditor Editor;
		
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "_")]
		[ODX]
		public TConstImageScenario Scenario;
	} // TConstImage

	/// <summary>
	/// Holds a single image, FirstLevelUpGlobal, constrained to be an image reference.
	/// </summary>
	public class TConstImageScenario : TSuper
	{
        [ODX]
        [ODXConstraintIsImage(Tip = "_")]
        public int FirstLevelUpGlobal;   // not more local
	} // TConstImageScenario

    /// <summary>
    /// Editor icons and logos, including logos for the Facebook, Android and iOS platforms and the
    /// euro and Kreds icons, each constrained to reference an image.
    /// </summary>
    public class TConstImageEditor: TSuper
    {
		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int PolygonIcon;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int SoundIcon;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int ArtifactIcon;

		[ODX]
		[ODXConstraintIsImage(Tip="_")]
		public int LogoWelteLix;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int LogoFacebook;
		
		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int LogoAndroid;
		
		[ODX]
		[ODXConstraintIsImage(Tip="_")]
		public int LogoIOS;

		[ODX]
		[ODXConstraintIsImage(Tip="_")]
		public int EuroIcon;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int KongregateKredsIcon;
    } // TConstImageEditor
}
