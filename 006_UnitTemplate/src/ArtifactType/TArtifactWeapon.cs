/*
 * Defines an equippable weapon artifact that a unit uses by targeting another unit. The ODX fields
 * describe the weapon, and Init pushes the category and healing data into the Weapon object. On
 * the client, activation sends a kill-order plus use-artifact order. On the server, the use builds
 * and launches a damage command from the weapon after the avatar has modified it. Equipment
 * placement goes through TEquipment, and the echelon scales damage when the weapon is queried.
 */
using System.Collections.Generic;
using Common.ODX;
using Common.Avatar;
using Common.Base;
using Common.Geom;
using Common.Unit;
using Common.Interface;
using Message.Ressource;
using UnitTemplate.Common;
using UnitTemplate.UnitType;

namespace UnitTemplate.ArtifactType
{
    [ODXDoc(Name = "Weapon",
        Tip = "Weapon artifact.")]
    public class TArtifactWeapon : TArtifactWithButtonAndTarget
    {
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Weapon.")]
        [ODX]
        public TWeaponCommon Weapon;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "TRUE if weapon is used to heal.")]
        public bool IsHealingWeapon;

        [ODXConstraintIsBoolean(Tip = "TRUE if weapon need noth hands to be used.")]
        [ODX]
        public bool IsTwoHandWeapon;

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX to play on Avatar unit when artifact is used.")]
        [ODX]
        public TWeaponGraphicCategory GraphicCategory;

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "XP category of weapon.")]
        [ODX]
        public TWeaponXPCategory XPCategory;

        [ODXConstraintIsBoolean(Tip = "TRUE if can't be Uncommon/Rare/Epic.")]
        [ODX]
        public bool CantBeUncommonRareEpic;

        public TArtifactWeapon()
        { }

        /// <summary>
        /// Cross-field check run by the ODX constraint system. A positive ManaCost requires a magic
        /// XPCategory, and a magic XPCategory requires ManaCost above zero. A two-hand weapon is
        /// rejected whenever IdCampaignOrZero is greater than 1. Weapon and XPCategory are
        /// dereferenced directly, so their own not-null constraints must hold.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (Weapon.ManaCost > 0 && !XPCategory.IsMagic)
            {
                error = "ManaCost can only be positive if XPCategory is magic";
                return false;
            }
            if (Weapon.ManaCost == 0 && XPCategory.IsMagic)
            {
                error = "ManaCost must be positive if XPCategory is magic";
                return false;
            }
            if(IdCampaignOrZero > 1 && IsTwoHandWeapon)
            {
                error = "IsTwoHandWeapon forbidden in Arcade Mode";
                return false;
            }
            error = null;
            return true;
        }

        public override string Category
        {
            get { return "CategoryWeapon"; }
        }

        public override bool CanBeOnTwoHand()
        {
            return IsTwoHandWeapon;
        }
        public override bool CanBeInLeftHand()
        {
            return false;
        }

        public override bool CanBeInRightHand()
        {
            return !IsTwoHandWeapon;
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
        /// Activation is never direct: a target must be chosen first, and the weapon must be held
        /// in a hand.
        /// </summary>
        public override bool IsActivable(out bool isDirectExecution, out bool onlyWhenHandledInHand)
        {
            isDirectExecution = false;
            onlyWhenHandledInHand = true;
            return true;
        }

        /// <summary>
        /// Copies the artifact-level settings into Weapon, so later damage and doc calls on Weapon
        /// see them. This requires Weapon to be set before Init runs.
        /// </summary>
        public override void Init()
        {
            base.Init();
            Weapon.XPCategory = XPCategory;
            Weapon.GraphicCategory = GraphicCategory;
            Weapon.IsHealingWeapon = IsHealingWeapon;
        }

        /// <summary>
        /// Echelon 0 returns the stored Weapon itself. Echelon 1 multiplies damage by 1.5 and any
        /// other echelon by 2.0, both applied to Weapon.Copy(). For example, base Damage 10 gives
        /// 15 at echelon 1 and 20 at echelon 2.
        /// </summary>
        public override TWeapon GetWeaponOrNull(int echelon )
        {
            if (echelon == 0) return Weapon;
            if (echelon == 1)
            {
                TWeapon epicWeapon = Weapon.Copy();
                epicWeapon.Damage = epicWeapon.Damage*1.5;
                return epicWeapon;
            }
            {
                TWeapon rareWeapon = Weapon.Copy();
                rareWeapon.Damage = rareWeapon.Damage * 2.0;
                return rareWeapon;
            }
        }

        protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon )
        {
            if (Weapon != null)
            {
                return Weapon.GetDoc(getI18NValue, isSmall, echelon);
            }
            else
            {
                return new TInterfaceBuilderNotTranslatedText("Error: No Weapon defined.", false);
            }
        }

        /// <summary>
        /// Client-side response to using the weapon on a target. It returns false with no target,
        /// when the same order is already running, or when the current order cannot be interrupted.
        /// Otherwise it plays the attack feedback FX on the target and sends one AI request.
        /// </summary>
        public override bool OnActivateOnClient(TUnit unit, IGetFXById getFXById, TUnit targetUnit, TVector2D targetPosition)
        {
            if (targetUnit != null)
            {
                if (unit.FirstOrder != null)
                {
                    // Skips re-sending when the unit is already attacking, or already using an
                    // artifact on, this exact target.
                    if ((unit.FirstOrder.OrderType == global::Common.TAIConst.OrderAttackUnitOnce && (unit.FirstOrder as TOrderWithUnit).UnitValue == targetUnit) ||
                        (unit.FirstOrder.OrderType == global::Common.TAIConst.OrderUseArtifactOnUnit && (unit.FirstOrder as TOrderWithUnitAndInt).UnitValue == targetUnit))
                        return false;
                }

                if (unit.CurrentOrderCanBeInterrupted() == false) return false;
                global::Common.CommandBase.TCommandWithLocalVariable cmd = new global::Common.CommandBase.TCommandWithLocalVariable();
                cmd.List = new global::Common.Generic.TList<global::Common.CommandBase.TCommandAtomic>();
                global::Common.CommandBase.TCommand fx = getFXById.GetFX(TConst.GetSingleton().FX.FeedbackAttack);
                unit.World.WorldClientData.PlayFX_IFP(fx, targetUnit.Position2D, targetUnit.Orientation2D, 1.0, new TVector2D(1.0, 1.0), unit.People, false);
                // The kill-order is added before the create-order, so the unit drops its current
                // order before the new use-artifact order is created.
                cmd.List.Add(new global::Common.CommandProtocol.TCommandKillOrder() { UnitId = unit.Id });
                global::Common.CommandProtocol.TCommandCreateOrder cco = new global::Common.CommandProtocol.TCommandCreateOrder(unit.Id);
                cco.OrderType = global::Common.TAIConst.OrderUseArtifactOnUnit;
                cco.UnitRefId = targetUnit.Id;
                cco.SetOtherUnitInOrderGroupOrNull(null);
                cco.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                // The artifact's Id travels in IntValue, so the order knows which artifact to use.
                cco.IntValue = this.Id;
                cco.CurrentPositionOrZero = unit.Position2D;
                cmd.List.Add(cco);
                unit.UnitClientData.SendAIRequest(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Base processing runs first. The avatar unit type then produces a weapon adjusted by the
        /// unit's characteristics, which builds the damage command launched in this world. The
        /// unit's type must be a TUnitTemplateAvatar for the cast to succeed.
        /// </summary>
        public override void OnUseOnServer( TUnit unit, TUnit targetUnit, TVector2D targetPosition, 
            int randomIntBetweenZeroAnd99 )
        {
            base.OnUseOnServer(unit, targetUnit, targetPosition, randomIntBetweenZeroAnd99);

            // Modify weapon with avatar characteristics
            TWeapon weapon = (unit.UnitType as TUnitTemplateAvatar).ModifyWeaponWithAvatarCarac( this.Weapon, unit );

            global::Common.CommandBase.TCommand cmd = (weapon as TWeaponCommon).CreateDamageCommandOnServer(unit, targetUnit, targetPosition, 
                randomIntBetweenZeroAnd99, false);
            unit.World.CommandManager.LaunchCommand(cmd, unit.World);
        }

        public override bool CanProvideRareBonus()
        {
            return !CantBeUncommonRareEpic;
        }

        /// <summary>
        /// Arcade mode shows no slot image; otherwise the image depends on whether the weapon needs
        /// two hands.
        /// </summary>
        public override int GetSlotImageOrZero(bool isArcadeMode)
        {
            if (isArcadeMode) return 0;
            if (IsTwoHandWeapon) return TConst.GetSingleton().Image.OutGameGUI.ArtifactTwoHandsWeapon;
            return TConst.GetSingleton().Image.OutGameGUI.ArtifactOneHandWeapon;
        }

        /// <summary>
        /// Both methods defer hand placement to TEquipment, passing IsTwoHandWeapon to choose the
        /// slots.
        /// </summary>
        public override bool CanAddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment,
            IGetArtifactById getArtifactById)
        {
            return equipment.CanAddWeapon(this, IsTwoHandWeapon, getArtifactById);
        }

        public override void AddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment)
        {
            equipment.AddWeapon(this, artifactInstance, IsTwoHandWeapon);
        }
    }
}
