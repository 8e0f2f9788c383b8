/*
 * Builds the usable-item layer and the potion on top of it. TArtifactWithButton marks its
 * artifacts as directly executable. Its helper consumes one copy from a cloned equipment, writes
 * the clone back to the unit under the world writer lock, and packs a property-set command plus an
 * optional use command. TArtifactPotion calls that helper when activated on the client, sends the
 * result as an AI request and plays its FX. On the server, it runs ActionOnAvatar with the unit as
 * both actor and target.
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

namespace UnitTemplate.ArtifactType
	{
	public abstract class TArtifactWithButton : TArtifactHanded
		{
		public TArtifactWithButton()
			{
			}

		/// <summary>
		/// Direct execution with no in-hand requirement: activation needs no target pick.
		/// TArtifactWithButtonAndTarget sets isDirectExecution false instead.
		/// </summary>
		public override bool IsActivable(out bool isDirectExecution, out bool onlyWhenHandledInHand)
			{
			isDirectExecution=true;
			onlyWhenHandledInHand=false;
			return true; // activable
			}

		/// <summary>
		/// Consumes one copy of this artifact. It first checks the single usable slot outside the
		/// bag, then the first bag entry whose artifact Id matches. It expects the artifact to be
		/// in one of those places.
		/// </summary>
		protected TCommandWithLocalVariable BuildAskCommandToUseArtifactAndRemoveItFromEquipment(TUnit unit, bool useOnSelf)
			{
			// First update bags and Counters
			TEquipment equipment=THelperAvatar.GetEquipment(unit); // This duplication is required not to modify the original EQUIPMENT version which will be serialized after next PROTECTED METHOD BELOW

			equipment=TODX.GetSingleton().Clone(equipment);

			if (equipment.IdUsableArtifactNotInBagOrZero==this.Id)
				equipment.RemoveUsableArtifactNotInBag();
			else
				{
				TEquipmentItem editem=null;
				foreach (TEquipmentItem each in equipment.Bag)
					{
					if (each.ArtifactInstance.IdArtifact==this.Id)
						{ editem=each; break; }
					}

				// A quantity of 1 removes the whole entry and re-sorts the bag. Any larger
				// quantity just drops by one, so 3 becomes 2.
				if (editem.Quantity==1)
					{
					equipment.Bag.Remove(editem);
					equipment.SortBag();
					}
				else 
					editem.Quantity--;
				}

			unit.World.ExecuteWithinWriterLock(delegate { THelperAvatar.SetEquipment(unit, equipment); }); // Protected method requiring write access

			// Then we build the command to send
			TCommandWithLocalVariable command=new TCommandWithLocalVariable();
			command.List=new TList<TCommandAtomic>();
			TCommandSetPropertyObject cseto=new TCommandSetPropertyObject();
			cseto.UnitId=unit.Id;
			// The edited clone is what the server receives, so the set reflects the copy already
			// consumed.
			cseto.TargetObject=equipment;
			TPropertyType prop;
			// Called for its out parameter. The property type's index in the unit type's property
			// list tells the command which property to overwrite.
			THelperAvatar.GetEquipment(unit, out prop);
			cseto.PropertyIndice=unit.UnitType.PropertyList.IndexOf(prop);
			command.List.Add(cseto);

			// The set-property command is always first in the list. The use command is appended
			// only when useOnSelf is true, so callers can consume an item without applying an
			// effect.
			if (useOnSelf)
				{
				TCommandUseArtifact cua=new TCommandUseArtifact();
				cua.UnitId=unit.Id;
				cua.IdArtifact=this.Id;
				command.List.Add(cua);
				}

			return command;
			}
		}

	// ***************************************************************************
	public class TArtifactPotion : TArtifactWithButton
		{
		public TArtifactPotion() {}

		[ODXAttribute]
		[ODXConstraintIsStringNotNull(Tip="Comment added in equipment user interface.")]
		public string Comment;

		[ODXAttribute]
		[ODXConstraintIsFXBorne(MinDurationInSeconds=0, MaxDurationInSeconds=60, Tip="FX to launch on Avatar when Potion is used.")]
		public int FXOnAvatar;

		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Action done on Avatar when Potion is used.")]
		public TActionOnUnit_OKForArtifact ActionOnAvatar;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip="If TRUE, does not take any space in bag")]
		public bool NoSpaceNeededInEquipment;

		/// <summary>
		/// Surfaces the editor flag through the base NoSpaceNeeded property.
		/// </summary>
		public override bool NoSpaceNeeded { get { return NoSpaceNeededInEquipment; } }

 		public override string Category { get { return "CategoryPotion"; } }

		/// <summary>
		/// Together with TArtifactHanded's head and trunk answers, a potion fits no slot. It is
		/// consumed from the bag or usable slot by the helper above.
		/// </summary>
		public override bool CanBeInRightHand() { return false; }
		public override bool CanBeInLeftHand()	{ return false; }
		public override bool CanBeOnTwoHand()   { return false; }
		public override bool CanBeOnGem()       { return false; }
		public override bool CanBeOnBoot()      { return false; }
		public override bool CanBeOnGlove()     { return false; }

		/// <summary>
		/// A potion is useless exactly when its action would be useless on the target unit.
		/// </summary>
		public override bool IsUseless(TUnit targetUnit)
			{
			return ActionOnAvatar.IsUseless(targetUnit);
			}

		/// <summary>
		/// Sends the consume-and-use request first, then plays FXOnAvatar at the avatar's position,
		/// orientation and scale. targetUnit and targetPosition are ignored, and the result is
		/// always true.
		/// </summary>
		public override bool OnActivateOnClient(TUnit unit, IGetFXById getFXById, TUnit targetUnit, TVector2D targetPosition)
			{
			TCommandWithLocalVariable command=BuildAskCommandToUseArtifactAndRemoveItFromEquipment(unit, true);
			unit.UnitClientData.SendAIRequest(command);

			// FX on avatar
			TCommand commandFx=getFXById.GetFX(FXOnAvatar);
			unit.World.WorldClientData.PlayFX_IFP(commandFx, unit.Position2D, unit.Orientation2D, unit.Scale, new TVector2D(1,1), unit.People, false);

			return true;
			}

		public override void OnUseOnServer(TUnit unit, TUnit targetUnit, TVector2D targetPosition, int randomIntBetweenZeroAnd99)
			{
			// The avatar is both actor and target. targetUnit, targetPosition and the random value
			// are not used.
			ActionOnAvatar.DoIt(unit, unit);
			}

		protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon) 
			{
			return ActionOnAvatar.GetDoc(getI18NValue);
			}

		public override bool CanProvideRareBonus()
			{
			return false;
			}

		public override int GetSlotImageOrZero(bool isArcadeMode) { return 0; }
		}
	}
