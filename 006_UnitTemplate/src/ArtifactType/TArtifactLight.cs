/*
 * A light-source artifact. It inherits the handed rules but turns off the right hand, leaving the
 * left hand as its only hand slot. It has no two-hand, gem, boot or glove slot. It documents
 * itself with a fixed localized sentence about darkness.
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
using Message.Ressource;
using UnitTemplate.Achievement;
using UnitTemplate.Common;
using UnitTemplate.Helper;

namespace UnitTemplate.ArtifactType
	{
	[ODXDoc(Name="Light",Tip="Enlightment artifact.")]
	public class TArtifactLight : TArtifactHanded
		{
		public TArtifactLight() {}

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip="TRUE if can't be Uncommon/Rare/Epic.")]
		public bool CantBeUncommonRareEpic;

		/// <summary>
		/// Must be strictly greater than zero per its ODX constraint.
		/// </summary>
		[ODXAttribute]
		[ODXConstraintIsDoubleStrictlyPositive(Tip="Power")]
		public double LightPower;

 		public override string Category { get { return "CategorySpecial"; } }

 		/// <summary>
 		/// Overrides TArtifactHanded, which allowed the right hand; the inherited left-hand true
 		/// still applies.
 		/// </summary>
 		public override bool CanBeInRightHand() { return false; }
		public override bool CanBeOnTwoHand()   { return false; }
		public override bool CanBeOnGem()       { return false; }
		public override bool CanBeOnBoot()      { return false; }
		public override bool CanBeOnGlove()     { return false; }

		protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon) 
			{
			// The documentation text is the same for every mode, size and echelon.
			return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Sight is not reduced because of darkness."), false);
			}

		/// <summary>
		/// Rare bonuses are allowed unless the editor flag forbids them.
		/// </summary>
		public override bool CanProvideRareBonus()
			{
			return !CantBeUncommonRareEpic;
			}

		public override int GetSlotImageOrZero(bool isArcadeMode) { return 0; }
		}
	}
