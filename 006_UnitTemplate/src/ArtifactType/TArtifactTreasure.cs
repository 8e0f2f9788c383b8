/*
 * Defines a treasure artifact, whose only role is to be sold for gold. It answers false to every
 * equipment slot query it overrides, so it is never equipped. It also provides no documentation
 * panel, no slot image and no rare bonus.
 */
using Common.ODX;
using Common.Avatar;
using Common.Interface;
using Common.World;
using Message.Ressource;
using Common.Unit;
using UnitTemplate.UnitType;

namespace UnitTemplate.ArtifactType
{
    [ODXDoc(Name = "Treasure",
        Tip = "Useless artifact, except that it can be sold for gold.")]
    public class TArtifactTreasure : TArtifact
    {
        public TArtifactTreasure()
        { }

        public override string Category
        {
            get { return "CategoryTreasure"; }
        }

        public override bool CanBeInRightHand()
        {
            return false;
        }

        public override bool CanBeInLeftHand()
        {
            return false;
        }

        public override bool CanBeOnHead()
        {
            return false;
        }

        public override bool CanBeOnTrunk()
        {
            return false;
        }

        public override bool CanBeOnTwoHand()
        {
            return false;
        }

        public override bool CanBeOnGem()
        {
            return false;
        }

        public override bool CanBeOnBoot()
        {
            return false;
        }

        public override bool CanBeOnGlove()
        {
            return false;
        }

        /// <summary>
        /// Returns null instead of a builder, so callers get no documentation panel for treasures.
        /// </summary>
        protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon )
        {
            return null;
        }

        public override bool CanProvideRareBonus()
        {
            return false;
        }

        /// <summary>
        /// Zero means no slot image in either mode.
        /// </summary>
        public override int GetSlotImageOrZero(bool isArcadeMode)
        {
            return 0;
        }
    }
}
