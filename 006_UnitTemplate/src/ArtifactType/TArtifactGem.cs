/*
 * The gem artifact type. It fits only the gem slot and may carry optional armor. When armor is
 * configured, it is returned from GetArmorOrNull and documented; otherwise the gem returns null
 * for both. It also opts into having rarity applied to its existing bonus. Placement uses the
 * equipment's gem pair CanAddGem and AddGem.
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
	[ODXDoc(Name="Gem", Tip="Gem artifact.")]
	public class TArtifactGem : TArtifact
		{
		public TArtifactGem() {}

		/// <summary>
		/// Unlike the other armor-bearing types, this constraint accepts null. Every use of Armor
		/// in this class must therefore tolerate its absence.
		/// </summary>
		[ODXConstraintIsObjectNullOrConstraintOK(Tip="Armor.")]
		[ODXAttribute]
		public TArmorCommon Armor;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip="TRUE if can't be Uncommon/Rare/Epic.")]
		public bool CantBeUncommonRareEpic;

 		public override string Category { get { return "CategoryGem"; } }

		public override bool CanBeInRightHand() { return false; }
		public override bool CanBeInLeftHand()	{ return false; }
 		public override bool CanBeOnHead()      { return false; }
 		public override bool CanBeOnTrunk()     { return false; }
		public override bool CanBeOnTwoHand()   { return false; }
		public override bool CanBeOnBoot()      { return false; }
		public override bool CanBeOnGlove()     { return false; }
		public override bool CanBeOnGem()       { return true; }
 
 		/// <summary>
 		/// Yields null for a gem configured without armor.
 		/// </summary>
 		public override TArmor GetArmorOrNull(int echelon) { return Armor; }

		protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon) 
			{
			// Starts as null, so a gem without armor returns no documentation at all.
			TInterfaceBuilder acc=null;
			if (Armor!=null)
				acc=THelperArmor.GetDoc(Armor.CreateArmorSynthetic(), getI18NValue, isSmall);

			return acc;
			}

		/// <summary>
		/// The editor flag disables rare bonuses when set.
		/// </summary>
		public override bool CanProvideRareBonus()
			{
			return !CantBeUncommonRareEpic;
			}

 		// We calculate the bonus multiplied by rarety
		public override bool ApplyRaretyOnExistingBonus()
			{
			return true;
			}

		public override int GetSlotImageOrZero(bool isArcadeMode) { return 0; }

		/// <summary>
		/// Uses only the equipment's gem capacity, ignoring the instance.
		/// </summary>
		public override bool CanAddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment, IGetArtifactById getArtifactById)
			{
			return equipment.CanAddGem(getArtifactById);
			}

		public override void AddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment)
			{
			equipment.AddGem(artifactInstance);
			}
		}
	}
