/*
 * An artifact type that disappears when taken. It fits no slot, gives no rare bonus and has no
 * documentation. CanAddToEquipment always accepts it, while AddToEquipment leaves the equipment
 * untouched, so adding it succeeds without storing anything.
 */
using Common.Avatar;
using Common.Interface;
using Message.Ressource;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace UnitTemplate.ArtifactType
	{
	[ODXDoc(Name="Not Pickable",Tip="Artifact which disappears when taken.")]
	public class TArtifactNotPickable : TArtifact
		{
		public TArtifactNotPickable() {}

 		public override string Category { get { return "CategoryNotPickable"; } }

 		public override bool CanBeInRightHand() { return false; }
		public override bool CanBeInLeftHand()	{ return false; }
 		public override bool CanBeOnHead()      { return false; }
 		public override bool CanBeOnTrunk()     { return false; }
		public override bool CanBeOnTwoHand()   { return false; }
		public override bool CanBeOnGem()       { return false; }
		public override bool CanBeOnBoot()      { return false; }
		public override bool CanBeOnGlove()     { return false; }

		/// <summary>
		/// Returns null, so there is no description for this type.
		/// </summary>
		protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon) { return null; }

		public override bool CanProvideRareBonus()
			{
			return false;
			}

		public override int GetSlotImageOrZero(bool isArcadeMode) { return 0; }

		/// <summary>
		/// Always true, so an equipment is never considered too full for it.
		/// </summary>
		public override bool CanAddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment, IGetArtifactById getArtifactById)
			{
			return true;
			}

		/// <summary>
		/// Intentionally stores nothing; the item vanishes instead of entering the equipment.
		/// </summary>
		public override void AddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment)
			{}
		}
	}
