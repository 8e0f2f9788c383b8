/*
 * A one-shot projectile artifact that needs a target. On the client, choosing a target unit plays
 * attack feedback there and asks the server to drop the current order and use this artifact on
 * that unit. On the server, use deals projectile damage and may respawn a copy of the artifact at
 * the target position. Init copies the XP category, graphic category and healing flag into the
 * projectile, so it carries them when documented or used for damage.
 */
using System.Collections.Generic;
using System;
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
using UnitTemplate.UnitType;

namespace UnitTemplate.ArtifactType
	{
	[ODXDoc(Name="One-Shot Projectile", Tip="One-Shot Projectile artifact.")]
	public class TArtifactProjectile : TArtifactWithButtonAndTarget
		{
 		public TArtifactProjectile() {}

		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Projectile description.")]
		public TWeapon_Projectile Projectile;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip="TRUE if weapon is used to heal.")]
		public bool IsHealingWeapon;

		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip="FX to play on Avatar unit when artifact is used.")]
		public TWeaponGraphicCategory GraphicCategory;

		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip="XP category of weapon.")]
		public TWeaponXPCategory XPCategory;

		[ODXAttribute]
		[ODXConstraintIsIntBorne(Tip="Random percent to respawn", Min=0, Max=100)]
		public int PercentRandomRespawn;

 		/// <summary>
 		/// Mana cost and magic category must agree. A positive ManaCost is rejected unless the XP
 		/// category is magic, and a zero ManaCost is rejected when it is magic. For example,
 		/// ManaCost 5 with a non-magic category fails with the first message.
 		/// </summary>
 		[ODXConstraintMethod]
		public bool IsConstraintMultiOk(out string error)
			{
			if (Projectile.ManaCost>0 && !XPCategory.IsMagic)
				{
				error="ManaCost can only be positive if XPCategory is magic";
				return false;
				}
			else if (Projectile.ManaCost==0 && XPCategory.IsMagic)
				{
				error="ManaCost must be positive if XPCategory is magic";
				return false;
				}

			error=null;
			return true;
			}

		public override string Category { get { return "CategoryWeapon"; } }

		public override bool CanBeInRightHand() { return false; }
		public override bool CanBeOnTwoHand()   { return false; }
		public override bool CanBeOnGem()       { return false; }
		public override bool CanBeOnBoot()      { return false; }
		public override bool CanBeOnGlove()     { return false; }

		/// <summary>
		/// The projectile doubles as the weapon for every echelon.
		/// </summary>
		public override TWeapon GetWeaponOrNull(int echelon) { return Projectile; }

		/// <summary>
		/// Base initialization runs first, then the three editor fields are pushed into Projectile.
		/// Without this step the projectile would lack its category and healing settings.
		/// </summary>
		public override void Init()
			{
			base.Init();
			Projectile.XPCategory=this.XPCategory;
			Projectile.GraphicCategory=this.GraphicCategory;
			Projectile.IsHealingWeapon=this.IsHealingWeapon;
			}

		protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon) 
			{
			return Projectile.GetDoc(getI18NValue, isSmall, echelon);
			}

		// Is destroyed when used
		public override bool IsDestroyedWhenUsed()
			{
			return true;
			}

		/// <summary>
		/// Acts only when a target unit is given; a position-only target returns false.
		/// </summary>
		public override bool OnActivateOnClient(TUnit unit, IGetFXById getFXById, TUnit targetUnit, TVector2D targetPosition)
			{
			if (targetUnit!=null)
				{
				// Returns false without sending anything when the first order already attacks this
				// target once or already uses an artifact on it. The use-artifact check compares
				// only the target unit, not which artifact.
				if (unit.FirstOrder!=null
					&& ((unit.FirstOrder.OrderType==TAIConst.OrderAttackUnitOnce && ((TOrderWithUnit)unit.FirstOrder).UnitValue==targetUnit) || (unit.FirstOrder.OrderType==TAIConst.OrderUseArtifactOnUnit && ((TOrderWithUnitAndInt)unit.FirstOrder).UnitValue==targetUnit)))
					return false;

				TCommandWithLocalVariable command=new TCommandWithLocalVariable();
				command.List=new TList<TCommandAtomic>();

				// FX on target
				TCommand commandFx=getFXById.GetFX(Message.Ressource.TConst.GetSingleton().FX.FeedbackAttack);
				// The feedback FX is drawn at the target with a fixed scale of 1.0, not the
				// target's own scale.
				unit.World.WorldClientData.PlayFX_IFP(commandFx, targetUnit.Position2D, targetUnit.Orientation2D, 1.0, new TVector2D(1,1), unit.People, false);

				// The kill command precedes the create command in the list, so the existing order
				// is cleared before the artifact-use order is added.
				TCommandKillOrder killOrder=new TCommandKillOrder();
				killOrder.UnitId=unit.Id;
				command.List.Add(killOrder);

				// The new order records the target, the current game time and the unit's current
				// position, with no order-group partner.
				TCommandCreateOrder co=new TCommandCreateOrder(unit.Id);
				co.OrderType=TAIConst.OrderUseArtifactOnUnit;
				co.UnitRefId=targetUnit.Id;
				co.SetOtherUnitInOrderGroupOrNull(null);
				co.ReceivedTime=unit.World.Scheduler.GameTimeInSeconds;
				co.IntValue=Id; // Id of artifact
				co.CurrentPositionOrZero=unit.Position2D;
				command.List.Add(co);

				unit.UnitClientData.SendAIRequest(command);
				return true;
				}

			return false;
			}

		/// <summary>
		/// The base class's server use runs before the damage is launched.
		/// </summary>
		public override void OnUseOnServer(TUnit unit, TUnit targetUnit, TVector2D targetPosition, int randomIntBetweenZeroAnd99)
			{
			base.OnUseOnServer(unit, targetUnit, targetPosition, randomIntBetweenZeroAnd99);

			// Hit
			TCommandDamage commandDamage=new TCommandDamage(Projectile, unit, targetUnit, targetPosition, Projectile.Damage, Projectile.DamagePercentRandom, Projectile.PercentCritical, Projectile.Splash, randomIntBetweenZeroAnd99);
			unit.World.CommandManager.LaunchCommand(commandDamage, unit.World);

			// PercentRandomRespawn is a percent chance; 0 skips the draw entirely. For example,
			// with 30, a draw below 30 spawns a new artifact unit.
			if (PercentRandomRespawn>0)
				{
				if(TSuper.RandomIntBetweenZeroAnd(100) < PercentRandomRespawn)
					{
					// The generic artifact unit template is fetched by its ODX path.
					// PrepareCommand builds the commands that make the spawned unit represent this
					// artifact. SpawnUnit then places it at targetPosition for the user's people.
					TUnitTemplateArtifact art=TODX.GetSingleton().ODXDatabase.GetObject<TUnitTemplateArtifact>("/UTV/Artifact");
					TList<TCommandAtomicOnUnit> command=art.PrepareCommand(this, true);
					THelperSpawnFromServer.SpawnUnit(unit.World, unit.People, targetPosition, new TVector2D(1,0), 1.0, 0, 0, "/UTV/Artifact", null, command, 3.0);
					}
				}
			}

		public override bool CanProvideRareBonus()
			{
			return false;
			}

		/// <summary>
		/// Arcade mode shows no slot image; other modes show the one-hand weapon image.
		/// </summary>
		public override int GetSlotImageOrZero(bool isArcadeMode) 
			{
			if (isArcadeMode)
				return 0;
			else
				return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactOneHandWeapon;
			}
		}
	}
