/*
 * The boot artifact type. It fits only the boot slot, exposes its configured armor for every
 * echelon, and builds its documentation from a synthetic armor. Adding it to an equipment is
 * checked through CanAddBoot and done through AddBoot, so boots never compete with the trunk armor
 * slot.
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
	[ODXDoc(Name="Boot", Tip="Boot artifact.")]
	public class TArtifactBoot : TArtifact
		{
		public TArtifactBoot() {}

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
 		public override bool CanBeOnTrunk()     { return false; }
		/// <summary>
		/// Returns the same configured armor whatever the echelon.
		/// </summary>
		public override TArmor GetArmorOrNull(int echelon) { return Armor; }
		public override bool CanBeOnTwoHand()   { return false; }
		public override bool CanBeOnGem()       { return false; }
		public override bool CanBeOnBoot()      { return true; }
		public override bool CanBeOnGlove()     { return false; }

		protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon) 
			{
			// Assumes Armor is set, as its non-null ODX constraint demands. The displayed values
			// come from CreateArmorSynthetic's output.
			return THelperArmor.GetDoc(Armor.CreateArmorSynthetic(), getI18NValue, isSmall);
			}

		/// <summary>
		/// False when the editor marks the boot as unable to be Uncommon, Rare or Epic.
		/// </summary>
		public override bool CanProvideRareBonus()
			{
			return !CantBeUncommonRareEpic;
			}

		public override int GetSlotImageOrZero(bool isArcadeMode) { return 0; }

		/// <summary>
		/// Only the equipment's boot capacity decides; the artifact instance is not consulted.
		/// </summary>
		public override bool CanAddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment, IGetArtifactById getArtifactById)
			{
			return equipment.CanAddBoot(getArtifactById);
			}

		public override void AddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment)
			{
			equipment.AddBoot(artifactInstance);
			}
		}
	}
