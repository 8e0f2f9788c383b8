/*
 * Describes how artifact units are drawn: a selection circle, a shadow and a state-driven mobile
 * on the map, nothing on the minimap, and per-state effects set up in Init. Each effect builder
 * reads the unit's TArtifactInstance from the template's artifact-instance property and picks
 * images, halos and sounds from it. The detect effect, used for both the wait-init and detect
 * states, runs a glow in parallel with a sub-mobile that shows the artifact's ground image,
 * quality halo and echelon badge; the pre-shoot state plays a pickup sound.
 */
using Client;
using Client.Loader;
using Client.Mobile;
using Client.Particle;
using Client.View;

using Common.CommandBase;

using Common.Geom;
using Common.Unit;

using Loader;

using Message.Ressource;

using Player;
using Player.Helper;

using UnityEngine;

namespace GraphicDescriptor {
	public class TGraphicDescriptorArtifact : TGraphicDescriptorCommon<UnitTemplate.UnitType.TUnitTemplateDataArtifact> {
		public TGraphicDescriptorArtifact () : base () { }
		/// <summary>
		/// The selection list holds only the circle; the GetArtifact call runs only when the
		/// property holds an artifact instance.
		/// </summary>
		public override Common.Generic.TList<Common.Geom.TMobile> CreateMobileListForSelection (Common.Unit.TUnit unit, bool isEditMode, Client.View.TView view) {
			var result = new Common.Generic.TList<Common.Geom.TMobile> ();
			var m = THelperMobileAndLeefUnity.CreateCircleSelection (unit, view);
			result.Add (m);
			var ut = unit.UnitType as UnitTemplate.UnitType.TUnitTemplateArtifact;
			var i = (unit.FindProperty (ut.PropertyTypeArtifactInstance) as Common.Unit.TPropertyObject).ObjectValue as Common.Avatar.TArtifactInstance;
			if (i != null) {
				TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact (i.IdArtifact);
			}
			return result;
		}
		public override void CreateMobileListForMap (Common.Unit.TUnit unit, bool isEditMode, Client.View.TView view) {
			base.CreateMobileListForMap (unit, isEditMode, view);
			THelperMobileAndLeefUnity.CreateShadow (unit, view, false);
			// Attached under the unit's map mobile at the FX z-index, then launched.
			var m = new TMobileWithState (unit, this, view, TLeefZIndex.FX);
			unit.UnitClientData.MobileUnit (view).AddSon (m);
			m.Launch ();
		}
		public override Common.Geom.TColor GetColorForMinimap (Common.Unit.TUnit unit, out Common.Lib.TMinimapDescriptor minimapDescriptor) {
			// Artifacts give a transparent colour and no minimap descriptor.
			minimapDescriptor = null;
			return TColor.Transparent;
		}
		public override void Init (Common.Unit.TUnitType unitType) {
			base.Init (unitType);
			var ut = unitType as UnitTemplate.UnitType.TUnitTemplateArtifact;
			// Wait-init and detect share one builder, so both states build the same effect;
			// post-shoot gets a 0.01 wait.
			AddFX (ut.StateWaitInit, GetDetectFX);
			AddFX (ut.StateDetect, GetDetectFX);
			AddFX (ut.StatePreShoot, GetTakenFX);
			AddFX (ut.StatePostShoot, new TCommandWait (0.01));
		}
		private Common.CommandBase.TCommand GetTakenFX (Common.Unit.TUnit unit) {
			var ut = unit.UnitType as UnitTemplate.UnitType.TUnitTemplateArtifact;
			var artifactInstance = (unit.FindProperty (ut.PropertyTypeArtifactInstance) as Common.Unit.TPropertyObject).ObjectValue as Common.Avatar.TArtifactInstance;
			// Gold is checked first, so gold inside a box plays the gold sound rather than the
			// box-open sound.
			if (artifactInstance.IdArtifact == Common.Avatar.TArtifactConst.GOLD)
				return new Client.CommandRendering.TCommandLaunchSound (TConst.GetSingleton ().Sound.ArtifactGoldTaken, TConst.GetSingleton ().Sound.ArtifactGoldTakenVolume);
			if (ut.UnitTemplateData.IsInABox)
				return new Client.CommandRendering.TCommandLaunchSound (TConst.GetSingleton ().Sound.ArtifactBoxOpen, TConst.GetSingleton ().Sound.ArtifactBoxOpenVolume);
			return new Client.CommandRendering.TCommandLaunchSound (TConst.GetSingleton ().Sound.ArtifactOtherTaken, TConst.GetSingleton ().Sound.ArtifactOtherTakenVolume);
		}
		private Common.CommandBase.TCommand GetDetectFX (Common.Unit.TUnit unit) {
			var ut = unit.UnitType as UnitTemplate.UnitType.TUnitTemplateArtifact;
			var artifactInstance = (unit.FindProperty (ut.PropertyTypeArtifactInstance) as Common.Unit.TPropertyObject).ObjectValue as Common.Avatar.TArtifactInstance;

			// The result runs the glow FX and the artifact sub-mobile side by side.
			var result = new TCommandParallel ();
			result.List = new Common.Generic.TList<Common.CommandBase.TCommand> ();
			var glow = TLoaderSingleton.GetSingleton ().RessourceLoader.GetFX_IFP (TConst.GetSingleton ().FX.Artifact, null);
			result.List.Add (glow.Command);
			var c2 = new Client.CommandRendering.TCommandOnSubMobile ();
			c2.DoNotRotate = true;
			var s2 = new Common.CommandBase.TCommandSequence ();
			s2.List = new Common.Generic.TList<Common.CommandBase.TCommand> ();
			// An id of 0 or less skips the load wait, and the sequence goes straight to setting
			// the image.
			if (artifactInstance != null && artifactInstance.IdArtifact > 0) {
				s2.List.Add (new TCommandWaitArtifactLoaded (TLoaderSingleton.GetSingleton ().RessourceLoader, artifactInstance.IdArtifact));
			}
			s2.List.Add (new Client.CommandRendering.TCommandSetImage (
				() => {
					// && binds tighter than ||, so a missing instance or a boxed non-gold artifact
					// shows the generic editor icon with a Common-quality halo, hiding what the
					// box holds; otherwise the artifact's ground image gets a halo coloured by its
					// quality. UnitTemplateData here is the descriptor's own template data.
					if (artifactInstance == null || UnitTemplateData.IsInABox && artifactInstance.IdArtifact != Common.Avatar.TArtifactConst.GOLD)
						return Message.Ressource.TConst.GetSingleton ().Image.Editor.ArtifactIcon;
					var artifact = TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact (artifactInstance.IdArtifact);
					return artifact.IdImageVerOnGround;
				},
				() => {
					if (artifactInstance == null || UnitTemplateData.IsInABox && artifactInstance.IdArtifact != Common.Avatar.TArtifactConst.GOLD)
						return new TColorTransformHalo (THelperArtifact.QualityAsColor (Common.Avatar.EArtifactInstanceQuality.Common), 20, false);
					var artifact = TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact (artifactInstance.IdArtifact);
					return new TColorTransformHalo (THelperArtifact.QualityAsColor (artifactInstance.Quality (artifact)), 20, false);
				}
				));
			s2.List.Add (new Client.CommandRendering.TCommandScale (() => {
				// Gold is drawn at 0.8 scale, everything else at full size.
				if (artifactInstance != null && artifactInstance.IdArtifact == Common.Avatar.TArtifactConst.GOLD)
					return new TVector2D (0.8, 0.8);
				return new TVector2D (1, 1);
			}));
			var c3 = new Client.CommandRendering.TCommandOnSubMobile ();
			c3.DoNotRotate = true;
			var s3 = new Common.CommandBase.TCommandSequence ();
			s3.List = new Common.Generic.TList<Common.CommandBase.TCommand> ();
			c3.Command = s3;
			// The badge sub-mobile is half size and shifted by (-0.5, -0.5), off the artifact's
			// centre.
			s3.List.Add (new Client.CommandRendering.TCommandScale (0.5));
			s3.List.Add (new Client.CommandRendering.TCommandTranslate (new TVector2D (-0.5d, -0.5d)));
			s3.List.Add (new Client.CommandRendering.TCommandSetImage (
				() => {
					if (artifactInstance == null || UnitTemplateData.IsInABox && artifactInstance.IdArtifact != Common.Avatar.TArtifactConst.GOLD)
						return TImageConst.Transparent;
					var artifact = TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact (artifactInstance.IdArtifact);
					// An echelon badge appears only for artifacts that can give a rare bonus;
					// hidden or other artifacts get a transparent image and no colour transform.
					if (artifact.CanProvideRareBonus ()) {
						return THelperArtifact.EchelonAsImage (artifactInstance.Echelon);
					}
					return TImageConst.Transparent;
				},
				() => {
					return null;
				}
				));
			s3.List.Add (new Common.CommandBase.TCommandSleep ());
			s2.List.Add (c3);
			c2.Command = s2;
			result.List.Add (c2);
			return result;
		}
		/// <summary>
		/// Looks up the unit's artifact and returns its IdImageVer, not the ground image used by
		/// the detect FX.
		/// </summary>
		private int GetImageVerId (Common.Unit.TUnit unit) {
			var ut = unit.UnitType as UnitTemplate.UnitType.TUnitTemplateArtifact;
			var artifactInstance = (unit.FindProperty (ut.PropertyTypeArtifactInstance) as Common.Unit.TPropertyObject).ObjectValue as Common.Avatar.TArtifactInstance;
			var artifact = TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact (artifactInstance.IdArtifact);
			return artifact.IdImageVer;
		}
	}
}
