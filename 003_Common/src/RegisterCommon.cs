/*
 * Registers the serializable types of the Common assembly with a TODX instance, one call per type,
 * passing true each time. One type also gets a pooled factory. The trailing comments show that
 * order matters: a type is placed after its base and after the types it holds. A new type
 * therefore belongs below those. The method ends by passing the same TODX to TAIConst.Init, which
 * runs with every type here already registered.
 */
using Common.ODX;
using Common.World;

namespace Common
{
	/// <summary>
	/// Holds no state; its only member is the static RegisterAll.
	/// </summary>
	public class RegisterCommon
	{
		/// <summary>
		/// Every statement registers one type with odx except the final TAIConst.Init call. There
		/// is no branching, so the registration order is the same on every run.
		/// </summary>
		public static void RegisterAll(TODX odx)
		{
			// The localized string type goes first, ahead of the command, interface and avatar
			// types registered below.
			odx.RegisterType(typeof(Common.Localization.TLocalizedString), true);

			// TCondition is registered ahead of every other condition type in the list, including
			// TConditionOnUnit and TConditionOnWorld much further down.
			odx.RegisterType(typeof(Common.CommandBase.TCondition), true);
			odx.RegisterType(typeof(Common.CommandBase.TConditionIsMultiplayerGame), true);

            // TCommand and TCommandAtomic head the command types. TCommandServer derives from
            // TCommand and TCommandAnswer from TCommandAtomic, and both are registered much later
            // in the server block, so their bases are already known by then.
            odx.RegisterType(typeof(Common.CommandBase.TCommand),true);
			// TNumberGetter comes before its Const, Add and Multiply forms.
			odx.RegisterType(typeof(Common.CommandBase.TNumberGetter),true);
			odx.RegisterType(typeof(Common.CommandBase.TNumberGetterConst),true);
			odx.RegisterType(typeof(Common.CommandBase.TNumberGetterAdd),true);
			odx.RegisterType(typeof(Common.CommandBase.TNumberGetterMultiply),true);
			// TWorldCommand comes from Common.CommandScript but is registered among the base
			// commands.
			odx.RegisterType(typeof(Common.CommandScript.TWorldCommand),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandAtomic),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandAtomicOnUnit),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandDoNothing),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandWait),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandWaitPhaseAI),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandSleep),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandWithLocalVariable),true);
			// TCommandNode is registered before the sequence, parallel and concurrent commands
			// after it.
			odx.RegisterType(typeof(Common.CommandBase.TCommandNode),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandSequence), true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandParallel), true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandConcurrent), true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandWithSubCommand),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandWithTwoSubCommand),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandRepeat),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandRandom),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandIfThenElse),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandUpdateScanner),true);
			// TMessage is registered here, well before TCommandAnswerMessage, whose Message field
			// has this type.
			odx.RegisterType(typeof(Common.Protocol.TMessage),true);
			// TQuery precedes the more specific query, message structure, packet list and response
			// types that follow.
			odx.RegisterType(typeof(Common.Server.TQuery),true);
			odx.RegisterType(typeof(Common.Server.TQueryGameAction),true);
			odx.RegisterType(typeof(Common.Server.TQueryMessage),true);
			odx.RegisterType(typeof(Common.Server.TQueryMessageToGameServer),true);
			odx.RegisterType(typeof(Common.Server.TQueryMessageToHTTPServer),true);
			odx.RegisterType(typeof(Common.Server.TMsgStructAlert),true);
			odx.RegisterType(typeof(Common.Server.TMsgStructUserAuth),true);
			odx.RegisterType(typeof(Common.Server.TPaquetQueryList),true);
			odx.RegisterType(typeof(Common.Server.TResponse),true);
			odx.RegisterType(typeof(Common.Server.TPaquetResponseList),true);
			// Protocol commands on units, properties, orders and people follow. All come after
			// TCommand and TCommandAtomic above.
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandBroadcastMessage),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandAddToPropertyUnitList),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandCreateUnit),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandKillUnit),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandRemoveFromPropertyUnitList),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetFreeValue),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetMatrix),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandUpdateWorld),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandUseArtifact),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyInt),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyDouble),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyVector2D),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyString),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyUnit),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyIntList),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyBool),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPropertyObject),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandStartUnit),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandUnitSwitchState),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandCreateOrder),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandKillOrder),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetBuilderOrder),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPeople),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandKillPeople),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandCreatePeople),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandUpdatePeople),true);
			// TWorldData is registered just ahead of TCommandSetWorldData rather than with the
			// world types further down.
			odx.RegisterType(typeof(Common.World.TWorldData),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetWorldData),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetMapDifficulty),true);
			odx.RegisterType(typeof(Common.CommandBase.TCommandFork),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetThinkingAI),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetIsHidden), true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetPeopleMoveCamera),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandCreateCharm),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandKillCharm),true);
			odx.RegisterType(typeof(Common.CommandBase.TSaveTimeInterval),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TMsgGroup),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandDefineGroup),true);
			odx.RegisterType(typeof(Common.World.TWorldPersistentData),true);
			// TInterfaceBuilder precedes the concrete, grid, image, text and icon builder types.
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilder),true);
			odx.RegisterType(typeof(Common.Interface.TConcreteInterfaceBuilder),true);
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilderGrid),true);
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilderImage), true);
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilderNotTranslatedText),true);
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilderTranslatedText),true);
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilderTranslatedTextAndImage),true);
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilderNotTranslatedTextAndImage),true);
			odx.RegisterType(typeof(Common.Interface.TInterfaceBuilderUnitTypeIcon),true);
			// The order, property and save types follow. Each base (TOrderType, TSaveOrder,
			// TPropertyType, TSaveProperty) comes ahead of its Int, Double, Unit and other forms.
			odx.RegisterType(typeof(Common.Unit.TCharmType),true);
			odx.RegisterType(typeof(Common.Unit.TOrderType),true);
			odx.RegisterType(typeof(Common.Unit.TOrderTypeWithUnit), true); // need to be placed after TOrderType
			odx.RegisterType(typeof(Common.Unit.TOrderTypeWithUnitAndInt), true); // need to be placed after TOrderType
			odx.RegisterType(typeof(Common.Unit.TOrderTypeWithUnitType),true);
            odx.RegisterType(typeof(Common.Unit.TOrderTypeWithInt),true);
			// The TSaveOrder forms follow the TOrderType forms above.
			odx.RegisterType(typeof(Common.Unit.TSaveOrder),true);
			odx.RegisterType(typeof(Common.Unit.TSaveOrderWithUnit), true);
			odx.RegisterType(typeof(Common.Unit.TSaveOrderWithUnitType),true);
			odx.RegisterType(typeof(Common.Unit.TSaveOrderWithInt),true);
			odx.RegisterType(typeof(Common.Unit.TPropertyType),true);
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeInt), true); // need to be placed after TPropertyType
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeDouble), true); // need to be placed after TPropertyType
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeVector2D), true); 
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeUnit), true); // need to be placed after TPropertyType
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeUnitList),true);
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeIntList),true);
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeString), true); // need to be placed after TPropertyType
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeBool),true);
			odx.RegisterType(typeof(Common.Unit.TPropertyTypeObject),true);
			odx.RegisterType(typeof(Common.Unit.TSaveProperty),true);
			odx.RegisterType(typeof(Common.Unit.TSavePropertyInt), true); // need to be placed after TSaveProperty
			odx.RegisterType(typeof(Common.Unit.TSavePropertyDouble), true); // need to be placed after TSaveProperty
			odx.RegisterType(typeof(Common.Unit.TSavePropertyVector2D),true);
			odx.RegisterType(typeof(Common.Unit.TSavePropertyUnit), true); // need to be placed after TSaveProperty
			odx.RegisterType(typeof(Common.Unit.TSavePropertyUnitList),true);
			odx.RegisterType(typeof(Common.Unit.TSavePropertyIntList),true);
			odx.RegisterType(typeof(Common.Unit.TSavePropertyString), true); // need to be placed after TSaveProperty
			odx.RegisterType(typeof(Common.Unit.TSavePropertyBool),true);
			odx.RegisterType(typeof(Common.Unit.TSavePropertyObject),true);
			// The saved state types sit between the property types and the free value helpers.
			// TSaveStateParam precedes its Unit, Position, UnitAndInt and All forms.
			odx.RegisterType(typeof(Common.Unit.TSaveStateParam),true);
			odx.RegisterType(typeof(Common.Unit.TSaveState),true);
			odx.RegisterType(typeof(Common.Unit.TStateType),true);
			odx.RegisterType(typeof(Common.Unit.TSaveStateParamUnit), true);
			odx.RegisterType(typeof(Common.Unit.TSaveStateParamPosition), true);
			odx.RegisterType(typeof(Common.Unit.TSaveStateParamUnitAndInt), true);
			odx.RegisterType(typeof(Common.Unit.TSaveStateParamAll), true);
			odx.RegisterType(typeof(Common.Unit.TSaveCharm), true);
			
			// The free value helper types. TFreeValueLastThink comes from Common.Unit but is
			// registered within this Common.Helper group.
			odx.RegisterType(typeof(Common.Helper.TFreeValuePVChange),true);
			odx.RegisterType(typeof(Common.Helper.TFreeValueFXOnGround),true);
			odx.RegisterType(typeof(Common.Helper.TFreeValueEnemyKilled),true);
			odx.RegisterType(typeof(Common.Helper.TFreeValueLevelUp),true);
			odx.RegisterType(typeof(Common.Unit.TFreeValueLastThink),true);
			odx.RegisterType(typeof(Common.Helper.TFreeValueGoldTaken),true);
			odx.RegisterType(typeof(Common.Helper.TFreeValueRooted),true);
			odx.RegisterType(typeof(Common.Helper.TFreeValueCritical),true);
			// The avatar data types, which end with the statistics type registered with a factory.
			odx.RegisterType(typeof(Common.Avatar.TArtifactQuantity),true);
			odx.RegisterType(typeof(Common.Avatar.TArtifactList),true);
			odx.RegisterType(typeof(Common.Avatar.TAvatarStaticInfo),true);
			odx.RegisterType(typeof(Common.Avatar.TBonusAndSkillLevel),true);
			// The only call with a third argument: the GetOrCreate method group of TPooled for
			// this type, rather than the bare type and flag.
			odx.RegisterType(typeof(Common.Avatar.TUnitKilledStatistics), true, Generic.TPooled<Common.Avatar.TUnitKilledStatistics>.GetOrCreate);

			odx.RegisterType(typeof(Common.Avatar.TCaracteristics), true); // need to be placed after others placed after, because it contains only primitive and itselves

			// The weapon category, splash and impact location types are registered before TWeapon
			// and TArmor.
			odx.RegisterType(typeof(Common.Unit.TWeaponGraphicCategory),true);
			odx.RegisterType(typeof(Common.Unit.TWeaponXPCategory),true);
			odx.RegisterType(typeof(Common.Unit.TWeaponSplash),true);
			odx.RegisterType(typeof(Common.Unit.TWeaponImpactLocation),true);
			odx.RegisterType(typeof(Common.Unit.TWeapon),true);
			odx.RegisterType(typeof(Common.Unit.TArmor),true);
			// TArtifactType, TArtifact and TArtifactInstance go in that order, ahead of the
			// equipment types.
			odx.RegisterType(typeof(Common.Avatar.TArtifactType),true);
			odx.RegisterType(typeof(Common.Avatar.TArtifact),true);
			odx.RegisterType(typeof(Common.Avatar.TArtifactInstance),true);
			odx.RegisterType(typeof(Common.Avatar.TEquipmentItem),true);
			odx.RegisterType(typeof(Common.Avatar.TEquipment), true); // need to be placed after TEquipmentItem
			odx.RegisterType(typeof(Common.Avatar.TEquipmentBasic), true); // need to be placed after TEquipment
			odx.RegisterType(typeof(Common.Avatar.TEquipmentCampaign2), true);// need to be placed after TEquipment
			odx.RegisterType(typeof(Common.Avatar.TEquipmentOneWeapon), true); // need to be placed after TEquipmentBasic
			odx.RegisterType(typeof(Common.Avatar.TEquipmentWeaponAndShield), true); // need to be placed after TEquipmentBasic
			// The unit and world condition types follow TCondition, registered near the top.
			odx.RegisterType(typeof(Common.Unit.TConditionOnUnit), true);
			odx.RegisterType(typeof(Common.World.TConditionOnWorld), true);
			odx.RegisterType(typeof(Common.Unit.TSkillTargetType), true);
			odx.RegisterType(typeof(Common.Unit.TSkillUsageType), true);
			odx.RegisterType(typeof(Common.Unit.TStateDescriptor), true);
			odx.RegisterType(typeof(Common.Unit.TSkill), true); // need to be placed after TSkillTargetType, TSkillUsageType, TStateDescriptor
			odx.RegisterType(typeof(Common.Unit.TBonus),true);
			odx.RegisterType(typeof(Common.Unit.TBonusOrSkill),true);
			odx.RegisterType(typeof(Common.Unit.TBonusOrSkill_Skill),true); // need to be placed after TBonusOrSkill
			odx.RegisterType(typeof(Common.Unit.TBonusOrSkill_Bonus),true); // need to be placed after TBonusOrSkill
			// The bonus and skill type, category and array come after TSkill, TBonus and the
			// TBonusOrSkill forms.
			odx.RegisterType(typeof(Common.Unit.TBonusAndSkillType),true);
			odx.RegisterType(typeof(Common.Unit.TBonusAndSkillCategory),true);
			odx.RegisterType(typeof(Common.Unit.TBonusAndSkillArray), true);

			// TUnitType comes after every weapon, armor, skill, bonus and condition type above,
			// and before TSaveUnit and TSavePeople.
			odx.RegisterType(typeof(Common.Unit.TUnitType), true);

			odx.RegisterType(typeof(Common.Unit.TSaveUnit), true);
			odx.RegisterType(typeof(Common.Unit.TBonusCharm),true);
			// Game slot, ladder, game save and user save types.
			odx.RegisterType(typeof(Common.Game.TGameSlot),true);
			odx.RegisterType(typeof(Common.Game.TMsgStructLadder),true);
			odx.RegisterType(typeof(Common.Game.TSaveGame),true);
			odx.RegisterType(typeof(Common.Game.TSaveUser),true);
			odx.RegisterType(typeof(Common.Unit.TMoveCamera),true);
			odx.RegisterType(typeof(Common.Unit.TSavePeople), true);//need to be placed after TUnit and TBonusCharm

			// The three statistics detail types are registered before TStatistics.
			odx.RegisterType(typeof(Common.World.TStatisticsUnitTypeCreated),true);
			odx.RegisterType(typeof(Common.World.TStatisticsUnitTypeKilled),true);
			odx.RegisterType(typeof(Common.World.TStatisticsPeople),true);
			odx.RegisterType(typeof(Common.World.TStatistics),true);
			
			// TSaveWorld follows the unit, people and statistics types above.
			odx.RegisterType(typeof(Common.World.TSaveWorld),true);
			// TWorld can not be registered, because it is the root of saved tree

			odx.RegisterType(typeof(Common.World.TActionLogItem),true);

			// TAbstractColorTransform and the minimap descriptors come before the server commands.
			odx.RegisterType(typeof(Common.Lib.TAbstractColorTransform),true);
			odx.RegisterType(typeof(Common.Lib.TMinimapDescriptor),true);
			odx.RegisterType(typeof(Common.Lib.TConcreteMinimapDescriptor),true);
			// Every answer and server command below is placed after its base here. The two bases
			// themselves already follow TCommand and TCommandAtomic above.
			odx.RegisterType(typeof(Common.Server.TCommandServer), true); //need to be placed after Commands useful for the server
			odx.RegisterType(typeof(Common.Server.TCommandAnswer), true); //need to be placed after Commands useful for the server
			// TCommandAnswerWorldUpdate holds a TActionLogItem, which is registered just above
			// this block.
			odx.RegisterType(typeof(Common.Server.TCommandAnswerWorldUpdate), true); //need to be placed after Commands useful for the client
			odx.RegisterType(typeof(Common.Server.TCommandServerWorldState), true); //need to be placed after TCommandServer
			odx.RegisterType(typeof(Common.Server.TCommandAnswerWorldState), true); //need to be placed after TCommandAnswer
			odx.RegisterType(typeof(Common.Server.TCommandServerAIRequest), true); //need to be placed after TCommandServer
			odx.RegisterType(typeof(Common.Server.TCommandAnswerNoAnswser), true); //need to be placed after TCommandAnswer
			odx.RegisterType(typeof(Common.Server.TCommandServerNoAnswer), true); //need to be placed after TCommandServer
			odx.RegisterType(typeof(Common.Server.TCommandServerSetGameSpeed), true); //need to be placed after TCommandServer
			// TCommandAnswerMessage and TCommandAnswerDoNothing also derive from TCommandAnswer,
			// registered earlier in this block.
			odx.RegisterType(typeof(Common.Server.TCommandAnswerMessage), true);
			odx.RegisterType(typeof(Common.Server.TCommandAnswerDoNothing), true);
			odx.RegisterType(typeof(Common.Server.TCommandServerPing), true);
			odx.RegisterType(typeof(Common.Server.TOtherPlayerLatency), true);
			odx.RegisterType(typeof(Common.Server.TCommandAnswerPing), true);

			// The trajectory element base goes first. Its segment, arc, rotate and wait forms
			// follow TSaveTrajectory.
			odx.RegisterType(typeof(Common.Delaunay.TSaveTrajectoryElement), true); // must be placed before TSaveTrajectory
			odx.RegisterType(typeof(Common.Delaunay.TSaveTrajectory), true);
			odx.RegisterType(typeof(Common.Delaunay.TSaveTrajectorySegment), true); // must be placed after  TSaveTrajectoryElement
			odx.RegisterType(typeof(Common.Delaunay.TSaveTrajectoryArc), true); // must be placed after  TSaveTrajectoryElement
			odx.RegisterType(typeof(Common.Delaunay.TSaveTrajectoryRotate), true); // must be placed after  TSaveTrajectoryElement
			odx.RegisterType(typeof(Common.Delaunay.TSaveTrajectoryWait), true); // must be placed after  TSaveTrajectoryElement
			// These two order types sit here, apart from the other order types, because they must
			// follow TSaveTrajectory. Each TSaveOrder form follows its TOrderType form.
			odx.RegisterType(typeof(Common.Unit.TOrderTypeWithDestination), true); // must be placed after  TOrderType, TSaveTrajectory
			odx.RegisterType(typeof(Common.Unit.TSaveOrderWithDestination), true);
			odx.RegisterType(typeof(Common.Unit.TOrderTypeWithAll), true); // must be placed after  TOrderType, TSaveTrajectory
			odx.RegisterType(typeof(Common.Unit.TSaveOrderWithAll), true);
		
			// TCommandSetTrajectory comes after all trajectory types.
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetTrajectory),true);

			// TScenarioType precedes TCommandSetScenarioType. TCommandOnGame precedes the game and
			// user commands listed after it.
			odx.RegisterType(typeof(Common.World.TScenarioType),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandOnGame),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandCreateGame),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandKillGame),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandJoinGame),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandQuitGame),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandCreateUser),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandKillUser),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetGameMap),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetGameSlot),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetGamePlayerList),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetGameSlotList),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetUser),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandStartGame),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandSetScenarioType),true);
			odx.RegisterType(typeof(Common.CommandProtocol.TCommandEndOfGame),true);

			// The map configuration, registered after the game commands.
			odx.RegisterType(typeof(Common.World.TMapConfiguration),true);	
			
			// TRelativePosition is the only Common.CommandIAClient type registered here.
			odx.RegisterType(typeof(Common.CommandIAClient.TRelativePosition),true);

			// TAbstractBuildDescriptor precedes TBuildDescriptorUpgrade and TBuildDescriptor, and
			// TAchievement precedes TUserAchievement.
			odx.RegisterType(typeof(Common.Avatar.TUnitTypeTime),true);
			odx.RegisterType(typeof(Common.Avatar.TAbstractBuildDescriptor),true);
			odx.RegisterType(typeof(Common.Avatar.TBuildDescriptorUpgrade),true);
			odx.RegisterType(typeof(Common.Avatar.TBuildDescriptor),true);
			odx.RegisterType(typeof(Common.Avatar.TAchievement), true);
			odx.RegisterType(typeof(Common.Avatar.TUserAchievement), true);
			// TConstLevelBonus and TConstTuning come before TConstLevelBonusInt.
			odx.RegisterType(typeof(Common.Unit.TConstLevelBonus),true);
			odx.RegisterType(typeof(Common.Unit.TConstTuning), true);
			odx.RegisterType(typeof(Common.Unit.TConstLevelBonusInt),true); // need to be placed after  TConstLevelBonus
			// Registered last of all types, well after TCondition and TCommand.
			odx.RegisterType(typeof(Common.CommandBase.TCommandWaitUntilCondition), true);
			// Runs after every RegisterType call, with the same odx instance.
			TAIConst.Init(odx);
		}
	}
}
