/*
 * The cuirass artifact type. It fits only the trunk slot and returns its configured armor from
 * GetArmorOrNull. It documents itself from a synthetic armor built from that configuration.
 * Equipment placement is checked with TEquipment.CanAddArmor and performed with AddArmor.
 */
using Common;
using Common.Avatar;
using Common.CommandBase;
using Common.CommandIA;
using Common.CommandProtocol;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;
using Message.Helper;
using Message.Ressource;
using UnitTemplate.Achievement;
using UnitTemplate.Common;
using UnitTemplate.Helper;

namespace UnitTemplate.ArtifactType
	{
	[ODXDoc(Name="Cuirass", Tip="Armor artifact.")]
	public class TArtifactArmor : TArtifact
		{
		public TArtifactArmor() {}

		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Armor.")]
		public TArmorCommon Armor;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip="TRUE if can't be Uncommon/Rare/Epic.")]
		public bool CantBeUncommonRareEpic;

 		public override string Category { get { return "CategoryArmor"; } }

		public override bool CanBeInRightHand() { return false; }
		public override bool CanBeInLeftHand()	{ return false; }
 		public override bool CanBeOnHead()      { return false; }
 		public override bool CanBeOnTrunk()     { return true; }
		public override bool CanBeOnTwoHand()   { return false; }
		public override bool CanBeOnGem()       { return false; }
		public override bool CanBeOnBoot()      { return false; }
		public override bool CanBeOnGlove()     { return false; }

		/// <summary>
		/// The echelon argument is ignored, so every echelon gets the same configured armor object.
		/// </summary>
		public override TArmor GetArmorOrNull(int echelon) { return Armor; }

		protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon) 
			{
			// This relies on the non-null ODX constraint on Armor, and unlike the gem type there
			// is no null check. The doc describes the result of CreateArmorSynthetic rather than
			// the raw configuration.
			return THelperArmor.GetDoc(Armor.CreateArmorSynthetic(), getI18NValue, isSmall);
			}

		/// <summary>
		/// Inverts the editor flag: setting CantBeUncommonRareEpic turns rare bonuses off for this
		/// armor.
		/// </summary>
		public override bool CanProvideRareBonus()
			{
			return !CantBeUncommonRareEpic;
			}

		public override int GetSlotImageOrZero(bool isArcadeMode) { return 0; }

		/// <summary>
		/// The decision is delegated entirely to the equipment's armor slot. The artifact instance
		/// itself is not inspected.
		/// </summary>
		public override bool CanAddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment, IGetArtifactById getArtifactById)
			{
			return equipment.CanAddArmor(getArtifactById);
			}

		public override void AddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment)
			{
			equipment.AddArmor(artifactInstance);
			}
		}
	}
