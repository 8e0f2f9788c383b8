/*
 * Registers this module's classes with an ODX object system, builds the fixed objects it needs in
 * that system's database, and later wires a resource loader into them. RegisterAll registers a
 * long list of classes with odx. CreateGlobalObjects adds objects under string paths: fifteen
 * scenario types at /ScenarioType/1 to /ScenarioType/15, eight built-in unit types under /UTV/,
 * and a catalogue of command classes at /TypeControlerScript. It reads each scenario class's Tip
 * through odx.GetTypeData, and RegisterAll registers every one of those classes.
 * FinishGlobalObjects fetches the object stored at /UTV/Artifact, so CreateGlobalObjects must have
 * run on the same odx first.
 */
namespace UnitTemplate
{
  using Message.Interface;
  using UnitTemplate.Achievement;
  using UnitTemplate.Common;
  using UnitTemplate.CommandScript;
  using UnitTemplate.InterfaceBuilder;
  using UnitTemplate.Skill;
  using UnitTemplate.ArtifactType;
  using UnitTemplate.ScenarioType;
  using UnitTemplate.UnitType;
  using global::Common.World;
  using global::Common.ODX;
  using global::Common.CommandBase;
  using System;
  using global::Common.Interface;
  using Message.Helper;
  using global::Common.Localization;
  using global::Common.Generic;
  using global::Common.Geom;
  using global::Common.Base;

  /// <summary>
  /// Has only static methods and no fields. Everything it sets up lives in the odx database passed
  /// in, or in static fields of TCharmTypeCommon and TArmorSynthetic.
  /// </summary>
  public class RegisterUnitTemplate
  {
    /// <summary>
    /// Completes the artifact template once a resource loader is available, and sets two
    /// process-wide static hooks. It depends on the /UTV/Artifact object that CreateGlobalObjects
    /// adds. Calling it a second time overwrites both static fields with the newer loader and a new
    /// delegate.
    /// </summary>
    public static void FinishGlobalObjects (global::Common.ODX.TODX odx, IRessourceLoader ressourceLoader)
    {
      // Looks the template up by the same literal path that CreateGlobalObjects used when adding
      // it. The two literals are separate, so renaming the path in only one place breaks this
      // lookup.
      TUnitTemplateArtifact Art =
          odx.ODXDatabase.GetObject<TUnitTemplateArtifact>((TString) "/UTV/Artifact");
      // The loader is attached through SetRessourceLoader before Init runs, so it is already on
      // the template when Init receives the same loader as its argument.
      Art.SetRessourceLoader(ressourceLoader);
      // CreateGlobalObjects called only InitOnMaster on this template and skipped Init. Init runs
      // here instead, with a real loader, while every other built-in unit type received
      // Init(null).
      Art.Init(ressourceLoader);
      // The same loader object is also stored in the static TCharmTypeCommon.m_GetArtifactById, so
      // it has to fit that field's type as well as IRessourceLoader. Because the field is static,
      // it holds one value for the whole process, not one per odx.
      TCharmTypeCommon.m_GetArtifactById = ressourceLoader;
      // Stores THelperArmor.GetDoc in TArmorSynthetic's static delegate field. The Func type takes
      // an armor, an IGetI18NValue and a bool and returns a TInterfaceBuilder, so GetDoc must keep
      // that signature. If GetDoc has overloads, this explicit construction binds the one matching
      // the signature.
      global::Common.Unit.TArmorSynthetic.m_FuncGetInterfaceBuilder = new Func<global::Common.Unit.TArmorSynthetic, global::Common.Avatar.IGetI18NValue, bool, TInterfaceBuilder>(THelperArmor.GetDoc);
    }

    /// <summary>
    /// Builds the fixed objects and adds them to odx.ODXDatabase: scenario types first, then the
    /// built-in unit types, then the command-type catalogue. It must run before
    /// FinishGlobalObjects, which reads /UTV/Artifact back from the same database.
    /// </summary>
    public static void CreateGlobalObjects (global::Common.ODX.TODX odx)
    {
      //--------------------------------------
      //     ScenarioType       
      //--------------------------------------
      TScenarioType Ty = new TScenarioTypeDuel("Duel");
      // Each scenario type is constructed with a name and then initialised with three values: a
      // numeric id, that name read back from Ty.Name, and the Tip from the ODX type data of its
      // concrete class. For this entry those are 1, "Duel" and the Tip of TScenarioTypeDuel.
      Ty.Init(1, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeDuel)).Tip);
      // The path ends in the same number passed to Init, so Duel is id 1 at /ScenarioType/1.
      // Nothing here checks that the two match, so keep them in step when adding or reordering
      // entries.
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/1", Ty);
      // The one variable Ty is reused for every entry. Reassigning it changes only the local
      // variable, not the objects already passed to AddObject.
      Ty = new TScenarioTypeExitPoint("ExitPoint");
      Ty.Init(2, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeExitPoint)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/2", Ty);
      Ty = new TScenarioTypeDefense("Defense");
      Ty.Init(3, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeDefense)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/3", Ty);
      Ty = new TScenarioTypeDestroyAll("DestroyAll");
      Ty.Init(4, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeDestroyAll)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/4", Ty);
      // The constructor string doubles as the name given to Init. From here on, names carry a
      // player count, such as "Skirmish (3 players)", unlike the single-word names above.
      Ty = new TScenarioTypeSkirmish3("Skirmish (3 players)");
      Ty.Init(5, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeSkirmish3)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/5", Ty);
      Ty = new TScenarioTypeSkirmish4("Skirmish (4 players)");
      Ty.Init(6, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeSkirmish4)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/6", Ty);
      Ty = new TScenarioTypeTotem2("Totem (2 players)");
      Ty.Init(7, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeTotem2)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/7", Ty);
      Ty = new TScenarioTypeTotem3("Totem (3 players)");
      Ty.Init(8, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeTotem3)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/8", Ty);
      Ty = new TScenarioTypeTotem4("Totem (4 players)");
      Ty.Init(9, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeTotem4)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/9", Ty);
      Ty = new TScenarioTypeSearchExit("SearchExit");
      Ty.Init(10, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeSearchExit)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/10", Ty);
      // Ids follow this listing order, not the kind of scenario. SearchExit takes 10, and the
      // Totem variants for five to eight players come after it as 11 to 14, separated from Totem 2
      // to 4 at ids 7 to 9.
      Ty = new TScenarioTypeTotem5("Totem (5 players)");
      Ty.Init(11, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeTotem5)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/11", Ty);
      Ty = new TScenarioTypeTotem6("Totem (6 players)");
      Ty.Init(12, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeTotem6)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/12", Ty);
      Ty = new TScenarioTypeTotem7("Totem (7 players)");
      Ty.Init(13, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeTotem7)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/13", Ty);
      Ty = new TScenarioTypeTotem8("Totem (8 players)");
      Ty.Init(14, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeTotem8)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/14", Ty);
      // SearchExitWithoutRandomUnit is the last entry, with id 15, so the next free number for
      // both the Init call and the path is 16.
      Ty = new TScenarioTypeSearchExitWithoutRandomUnit("SearchExitWithoutRandomUnit");
      Ty.Init(15, Ty.Name, odx.GetTypeData(typeof (TScenarioTypeSearchExitWithoutRandomUnit)).Tip);
      odx.ODXDatabase.AddObject((TString) "/ScenarioType/15", Ty);

      //--------------------------------------
      //     UnitTypes 
      //--------------------------------------
      {
        // Each unit type gets its own block so the name UT can be reused with a different type.
        // Polygon, like ScenarioTip, Projectile and Cadaver, is built from a new template-data
        // object and an empty dictionary from int to TTimeInterval.
        TUnitTypePolygon UT =
            new TUnitTypePolygon(new TUnitTemplateDataPolygon(),
                new TDictionary<int, TTimeInterval>());
        // The localized-string key used as the name is the same text as the database path on the
        // next line. They are separate literals, so a rename has to change both.
        UT.Name = new TLocalizedString("/UTV/Polygon");
        odx.ODXDatabase.AddObject((TString) "/UTV/Polygon", UT);
        // Init(null) runs after the object is already in the database, followed by InitOnMaster.
        // The six blocks that follow repeat this order of add, Init(null), InitOnMaster. Only the
        // artifact block departs from it.
        UT.Init(null);
        UT.InitOnMaster();
      }
      {
        // ScenarioTip is built the same way as Polygon, with its own template-data class, and is
        // stored at /UTV/ScenarioTip.
        TUnitTypeScenarioTip UT =
            new TUnitTypeScenarioTip(new TUnitTemplateDataScenarioTip(),
                new TDictionary<int, TTimeInterval>());
        UT.Name = new TLocalizedString("/UTV/ScenarioTip");
        odx.ODXDatabase.AddObject((TString) "/UTV/ScenarioTip", UT);
        UT.Init(null);
        UT.InitOnMaster();
      }
      {
        // Spawner uses its parameterless constructor, so no template-data object or time-interval
        // dictionary is passed in. OrderSender and FOW below are built the same way.
        TUnitTypeSpawner UT = new TUnitTypeSpawner();
        UT.Name = new TLocalizedString("/UTV/Spawner");
        odx.ODXDatabase.AddObject((TString) "/UTV/Spawner", UT);
        UT.Init(null);
        UT.InitOnMaster();
      }
      {
        TUnitTypeOrderSender UT = new TUnitTypeOrderSender();
        UT.Name = new TLocalizedString("/UTV/OrderSender");
        odx.ODXDatabase.AddObject((TString) "/UTV/OrderSender", UT);
        UT.Init(null);
        UT.InitOnMaster();
      }
      {
        // Projectile and Cadaver return to the data-plus-dictionary constructor form.
        TUnitTypeProjectile UT =
            new TUnitTypeProjectile(new TUnitTemplateDataProjectile(),
                new TDictionary<int, TTimeInterval>());
        UT.Name = new TLocalizedString("/UTV/Projectile");
        odx.ODXDatabase.AddObject((TString) "/UTV/Projectile", UT);
        UT.Init(null);
        UT.InitOnMaster();
      }
      {
        TUnitTypeCadaver UT =
            new TUnitTypeCadaver(new TUnitTemplateDataCadaver(),
                new TDictionary<int, TTimeInterval>());
        UT.Name = new TLocalizedString("/UTV/Cadaver");
        odx.ODXDatabase.AddObject((TString) "/UTV/Cadaver", UT);
        UT.Init(null);
        UT.InitOnMaster();
      }
      {
        TUnitTypeFOW UT = new TUnitTypeFOW();
        UT.Name = new TLocalizedString("/UTV/FOW");
        odx.ODXDatabase.AddObject((TString) "/UTV/FOW", UT);
        UT.Init(null);
        UT.InitOnMaster();
      }
      {
        // The artifact template receives a TUnitTemplateDataArtifactFake, built from the path
        // "/UTV/ArtifactData", whose DefaultSize is set to a 1 by 1 TVector2D by an object
        // initializer before the template is constructed around it.
        TUnitTemplateArtifact UT =
            new TUnitTemplateArtifact(new TUnitTemplateDataArtifactFake("/UTV/ArtifactData") {DefaultSize = new TVector2D(1, 1)},
                new TDictionary<int, TTimeInterval>());
        UT.Name = new TLocalizedString("/UTV/Artifact");
        odx.ODXDatabase.AddObject((TString) "/UTV/Artifact", UT);
        // Only InitOnMaster is called here. Init is left to FinishGlobalObjects, which calls it
        // after attaching the resource loader, so this template has not been through Init until
        // then.
        UT.InitOnMaster();
      }
      {
        // Collects command classes by category. Each AddType call pairs a category string with a
        // Type, and many calls share one category.
        TTypeControler<TCommand> Commands = new TTypeControler<TCommand>();
        // The "Scheduling" category receives the ten classes from TCommandSequence to
        // TCommandTrace.
        Commands.AddType("Scheduling", typeof (TCommandSequence));
        Commands.AddType("Scheduling", typeof (TCommandParallel));
        Commands.AddType("Scheduling", typeof (TCommandConcurrent));
        Commands.AddType("Scheduling", typeof (TCommandRepeat));
        Commands.AddType("Scheduling", typeof (TCommandRandom));
        Commands.AddType("Scheduling", typeof (TCommandIfThenElse));
        Commands.AddType("Scheduling", typeof (TCommandFork));
        Commands.AddType("Scheduling", typeof (TCommandSleep));
        Commands.AddType("Scheduling", typeof (TCommandWait));
        Commands.AddType("Scheduling", typeof (TCommandTrace));

        // The "Units" category starts here and receives nine classes in this run.
        Commands.AddType("Units", typeof (TCommandPatrolGroup));
        Commands.AddType("Units", typeof (TCommandChangePeople));
        Commands.AddType("Units", typeof (TCommandWaitFactionReachALocation));
        Commands.AddType("Units", typeof (TCommandWaitUnitDead));
        Commands.AddType("Units", typeof (TCommandWaitUnitInjured));
        Commands.AddType("Units", typeof (TCommandSpawnUnitGroup));
        Commands.AddType("Units", typeof (TCommandKillUnitGroup));
        Commands.AddType("Units", typeof (TCommandGiveOrderToUnit));
        Commands.AddType("Units", typeof (TCommandCreateWaitAndKillUnit));

        // This class is still filed under "Units" despite the blank line above it, which makes ten
        // classes in that category. The "Scenario" category starts on the next line.
        Commands.AddType("Units", typeof (TCommandCreateUnitAndMoveItRandomly));
        // The last five calls file TCommandSpawnScenarioTip through TCommandRemoveFogOfWar under
        // "Scenario".
        Commands.AddType("Scenario", typeof (TCommandSpawnScenarioTip));
        Commands.AddType("Scenario", typeof (TCommandEndGame));
        Commands.AddType("Scenario", typeof (TCommandMoveCamera));
        Commands.AddType("Scenario", typeof (TCommandSetGameSpeed));
        Commands.AddType("Scenario", typeof (TCommandRemoveFogOfWar));

        // The controller is added after all twenty-five AddType calls: ten in Scheduling, ten in
        // Units and five in Scenario.
        odx.ODXDatabase.AddObject((TString) "/TypeControlerScript", Commands);
      }
    }

    /// <summary>
    /// Registers each listed class with odx, always passing true as the second argument, in groups
    /// marked by the section comments. It keeps no state and returns nothing. The scenario classes
    /// whose type data CreateGlobalObjects reads are all in this list.
    /// </summary>
    public static void RegisterAll (TODX odx)
    {
      //--------------------------
      //     Common          
      //--------------------------
      odx.RegisterType(typeof (TImageOrFX), true, 2500);
      odx.RegisterType(typeof (TImageOrFX_FX), true);
      odx.RegisterType(typeof (TImageOrFX_Image), true);
      odx.RegisterType(typeof (TShadow), true);
      odx.RegisterType(typeof (TFreeValueFXOnUnit), true);
      odx.RegisterType(typeof (TRelativePositionCenter), true);
      odx.RegisterType(typeof (TRelativePosition2DOffset), true);
      odx.RegisterType(typeof (TSurface), true);
      odx.RegisterType(typeof (TSurface_Polygon), true);
      odx.RegisterType(typeof (TSurface_Circle), true);
      odx.RegisterType(typeof (TUnitTypePrice), true);
      odx.RegisterType(typeof (TInterfaceBuilderMercenary), true);
      odx.RegisterType(typeof (TInterfaceBuilderDealer), true);

      //--------------------------
      //     ActionOnUnit
      //--------------------------
      odx.RegisterType(typeof (TActionOnUnit), true);
      odx.RegisterType(typeof (TActionOnUnit_OKForArtifact), true);
      odx.RegisterType(typeof (TActionOnUnit_AND), true);
      odx.RegisterType(typeof (TActionOnUnit_Damage), true);
      odx.RegisterType(typeof (TActionOnUnit_Heal), true);
      odx.RegisterType(typeof (TActionOnUnit_Mana), true);
      odx.RegisterType(typeof (TActionOnUnit_XP), true);
      odx.RegisterType(typeof (TActionOnUnit_Resource), true);
      odx.RegisterType(typeof (TActionOnUnit_LaunchCharm), true);

      //--------------------------
      //     WeaponXPCategory
      //--------------------------
      odx.RegisterType(typeof (TWeaponXPCategoryMelee), true);
      odx.RegisterType(typeof (TWeaponXPCategoryProjectile), true);
      odx.RegisterType(typeof (TWeaponXPCategoryAttackMagic), true);
      odx.RegisterType(typeof (TWeaponXPCategoryDefenseMagic), true);

      //--------------------------
      //     WeaponGraphicCategory
      //--------------------------
      odx.RegisterType(typeof (TWeaponGraphicCategorySword), true);
      odx.RegisterType(typeof (TWeaponGraphicCategoryBow), true);
      odx.RegisterType(typeof (TWeaponGraphicCategoryAxe), true);
      odx.RegisterType(typeof (TWeaponGraphicCategoryMagic), true);

      //--------------------------
      //     WeaponImpactLocation
      //--------------------------
      odx.RegisterType(typeof (TWeaponImpactLocationTrajectoryIntersection),
          true);
      odx.RegisterType(typeof (TWeaponImpactLocationCenterOfTarget), true);

      {
        //--------------------------
        //     Weapon
        //--------------------------
        odx.RegisterType(typeof (TWeaponCommon), true);
        odx.RegisterType(typeof (TWeapon_Projectile), true);
        odx.RegisterType(typeof (TWeapon_Melee), true);
      }

      //--------------------------
      //     Armor
      //--------------------------
      odx.RegisterType(typeof (TArmorCommon), true);
      odx.RegisterType(typeof (TArmorConstant), true);

      //--------------------------
      //     CharmType
      //--------------------------
      odx.RegisterType(typeof (TCharmTypeArmor), true);
      odx.RegisterType(typeof (TCharmTypeDamageBonus), true);
      odx.RegisterType(typeof (TCharmTypeDexterityBonus), true);
      odx.RegisterType(typeof (TCharmTypeManaRecoveryBonus), true);
      odx.RegisterType(typeof (TCharmTypeLifeRecoveryBonus), true);
      odx.RegisterType(typeof (TCharmTypeXPBonus), true);
      odx.RegisterType(typeof (TCharmTypeRepeatAction), true);
      odx.RegisterType(typeof (TCharmTypeLight), true);
      odx.RegisterType(typeof (TCharmTypeFurtivity), true);
      odx.RegisterType(typeof (TCharmTypeList), true);
      odx.RegisterType(typeof (TCharmTypeDoNothing), true);

      odx.RegisterType(typeof (TCharmTypeEnsureFriendsHaveRunningCharm), true);
      odx.RegisterType(typeof (TCharmTypeCriticalShotBonus), true);

      //--------------------------
      //     CommandScript
      //--------------------------
      odx.RegisterType(typeof (TConditionOnMapDifficulty), true);

      //--------------------------
      //     RandomSpawned
      //--------------------------
      odx.RegisterType(typeof (TAbstractUnitTypeQuantity), true);
      odx.RegisterType(typeof (TUnitTypeQuantity), true);
      odx.RegisterType(typeof (TUnitTypeProbability), true);
      odx.RegisterType(typeof (TUnitTypeRandom), true);
      odx.RegisterType(typeof (TLootQuantity), true);
      odx.RegisterType(typeof (TUnitTypeQuantityListAndProbability), true);

      //--------------------------
      //     PostDeathAction
      //--------------------------
      odx.RegisterType(typeof (TPostDeathAction), true);
      odx.RegisterType(typeof (TPostDeathAction_SpawnFriendUnit), true);
      odx.RegisterType(typeof (TPostDeathAction_SpawnNeutralUnit), true);
      odx.RegisterType(typeof (TPostDeathAction_SpawnKillerFactionUnit), true);

      //--------------------------
      //     ShootFX
      //--------------------------
      odx.RegisterType(typeof (TShootFX), true);
      odx.RegisterType(typeof (TShootFX_PreAndPostFX), true);
      odx.RegisterType(typeof (TShootFX_FXAndProportion), true);

      //--------------------------
      //     TMinimapDescriptor
      //--------------------------
      odx.RegisterType(typeof (TMinimapDescriptorImage), true);

      //--------------------------
      //      Order
      //--------------------------
      odx.RegisterType(typeof (TOrderDescriptor), true);
      odx.RegisterType(typeof (TOrderDescriptorDoNothing), true);
      odx.RegisterType(typeof (TOrderDescriptorMove), true);
      odx.RegisterType(typeof (TOrderDescriptorAttackUnit), true);
      odx.RegisterType(typeof (TOrderDescriptorHoldPosition), true);
      odx.RegisterType(typeof (TOrderDescriptorGuardPosition), true);
      odx.RegisterType(typeof (TOrderDescriptorUseSkill), true);

      //--------------------------
      //     Skill.FX
      //--------------------------
      odx.RegisterType(typeof (TFXSet), true);

      //--------------------------
      //    Skill conditions
      //--------------------------

      odx.RegisterType(typeof (TConditionOnUnitOr), true);
      odx.RegisterType(typeof (TConditionOnUnitAnd), true);
      odx.RegisterType(typeof (TConditionOnUnitNot), true);
      odx.RegisterType(typeof (TConditionOnUnitMinimumLevelRequired), true);
      odx.RegisterType(typeof (TConditionOnUnitMinimumWeaponLevelRequired),
          true);
      odx.RegisterType(typeof (TConditionOnUnitCurrentWeaponType), true);
      odx.RegisterType(typeof (TConditionOnUnitPV), true);
      odx.RegisterType(typeof (TConditionOnUnitMana), true);
      odx.RegisterType(typeof (TConditionOnUnitDetector), true);
      odx.RegisterType(typeof (TConditionOnUnitDoesShootSucceed), true);
      odx.RegisterType(typeof (TConditionOnUnitVariableStringContains), true);
      odx.RegisterType(typeof (TConditionOnUnitIsFurtive), true);
      odx.RegisterType(typeof (TConditionOnUnitHasCadaverAround), true);
      odx.RegisterType(typeof (TConditionOnUnitIsPlayer), true);

      //--------------------------
      //    Skill.TSkillTargetType
      //--------------------------

      odx.RegisterType(typeof (TSkillTargetTypeNone), true);
      odx.RegisterType(typeof (TSkillTargetTypeWithTarget), true);
      odx.RegisterType(typeof (TSkillTargetTypeUnit), true);
      odx.RegisterType(typeof (TSkillTargetTypePosition), true);
      odx.RegisterType(typeof (TSkillTargetTypeSelf), true);

      //--------------------------
      //    Skill.TSkillUsageType
      //--------------------------

      odx.RegisterType(typeof (TSkillUsageTypeAlwaysAvailable), true);
      odx.RegisterType(typeof (TSkillUsageTypeReloadTime), true);
      odx.RegisterType(typeof (TSkillUsageTypeManaNeeded), true);
      odx.RegisterType(typeof (TSkillUsageTypeConditionOnUnit), true);
      odx.RegisterType(typeof (TSkillUsageTypeAnd), true);

      //--------------------------
      //    Skill.TStateDescriptor
      //--------------------------
      odx.RegisterType(typeof (TStateDescriptorOnlyVisual), true);
      odx.RegisterType(typeof (TStateDescriptorCurrentWeaponModifier), true);
      odx.RegisterType(typeof (TStateDescriptorInstantSplashAttack), true);
      odx.RegisterType(typeof (TStateDescriptorInstantAttack), true);
      odx.RegisterType(typeof (TStateDescriptorRemoveFogOfWar), true);
      odx.RegisterType(typeof (TStateDescriptorDoNothing), true);
      odx.RegisterType(typeof (TStateDescriptorLaunchCharm), true);
      odx.RegisterType(typeof (TStateDescriptorUpgrade), true);

      //--------------------------
      //    ArtifactType
      //--------------------------
      odx.RegisterType(typeof (TArtifactWeapon), true);
      odx.RegisterType(typeof (TArtifactTreasure), true);
      odx.RegisterType(typeof (TArtifactNotPickable), true);
      odx.RegisterType(typeof (TArtifactArmor), true);
      odx.RegisterType(typeof (TArtifactHelmet), true);
      odx.RegisterType(typeof (TArtifactHanded), true);
      odx.RegisterType(typeof (TArtifactShield), true);
      odx.RegisterType(typeof (TArtifactLight), true);
      odx.RegisterType(typeof (TArtifactWithButton), true);
      odx.RegisterType(typeof (TArtifactPotion), true);
      odx.RegisterType(typeof (TArtifactWithButtonAndTarget), true);
      odx.RegisterType(typeof (TArtifactProjectile), true);
      odx.RegisterType(typeof (TArtifactGem), true);
      odx.RegisterType(typeof (TArtifactBoot), true);
      odx.RegisterType(typeof (TArtifactGlove), true);

      //--------------------------
      //    ArtifactCreation
      //--------------------------
      odx.RegisterType(typeof (TArtifactGetter), true);

      //--------------------------
      //    XP
      //--------------------------
      odx.RegisterType(typeof (TXPPart), true);
      odx.RegisterType(typeof (TXPPart_Time), true);
      odx.RegisterType(typeof (TXPPart_Resource), true);
      odx.RegisterType(typeof (TXPPart_PositiveResource), true);
      odx.RegisterType(typeof (TXPPart_NegativeResource), true);
      odx.RegisterType(typeof (TXPPart_Bonus), true);
      odx.RegisterType(typeof (TXPPart_EnemyUnitKilled), true);
      odx.RegisterType(typeof (TXPPart_EnemyBuildingDestroyed), true);
      odx.RegisterType(typeof (TXPPart_FriendUnitDead), true);
      odx.RegisterType(typeof (TXPPart_FriendBuildingDestroyed), true);

      //--------------------------
      //    Group
      //--------------------------
      odx.RegisterType(typeof (TGroupSelecter), true);
      odx.RegisterType(typeof (TGroupSelecter_Create), true);
      odx.RegisterType(typeof (TGroupSelecter_Named), true);
      odx.RegisterType(typeof (TGroupSelecter_NamedGroup), true);

      //--------------------------
      //    CommandScript
      //--------------------------
      odx.RegisterType(typeof (TAbstractCommandPatrol), true);
      odx.RegisterType(typeof (TCommandPatrol), true);
      odx.RegisterType(typeof (TCommandPatrolGroup), true);
      odx.RegisterType(typeof (TCommandWaitFactionReachALocation), true);
      odx.RegisterType(typeof (TCommandSpawnScenarioTip), true);
      odx.RegisterType(typeof (TCommandSpawnUnitGroup), true);
      odx.RegisterType(typeof (TCommandWaitUnitDead), true);
      odx.RegisterType(typeof (TCommandWaitUnitInjured), true);
      odx.RegisterType(typeof (TCommandTrace), true);
      odx.RegisterType(typeof (TCommandSetGameSpeed), true);
      odx.RegisterType(typeof (TCommandChangePeople), true);
      odx.RegisterType(typeof (TCommandEndGame), true);
      odx.RegisterType(typeof (TCommandKillUnitGroup), true);
      odx.RegisterType(typeof (TAbstractCommandGiveOrderToUnit), true);
      odx.RegisterType(typeof (TCommandGiveOrderToUnit), true);
      odx.RegisterType(typeof (TCommandGiveOrderToUniqueUnit), true);
      odx.RegisterType(typeof (TCommandMoveCamera), true);
      odx.RegisterType(typeof (TCommandRemoveFogOfWar), true);

      odx.RegisterType(typeof (TCommandCreateWaitAndKillUnit), true);
      odx.RegisterType(typeof (TCommandCreateUnitAndMoveItRandomly), true);

      //--------------------------
      //    ScenarioType
      //--------------------------
      odx.RegisterType(typeof (TMapConfigurationSolo), true);

      //--------------------------
      //     UnitTypes
      //--------------------------
      {
        //--------------------------
        //     TUnitTemplateSticker
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataSticker), true);
        // From here on, each unit kind registers a data class and then a template class, and most
        // kinds add a brain class as a third. Sticker, both scenery kinds, Balise and the two
        // resource-stable kinds register only the data and template pair.
        odx.RegisterType(typeof (TUnitTemplateSticker), true);

        //--------------------------
        //     IndestructibleScenery
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataIndestructibleScenery),
            true);
        odx.RegisterType(typeof (TUnitTemplateIndestructibleScenery), true);

        //--------------------------
        //     DestructibleScenery
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataDestructibleScenery), true);
        odx.RegisterType(typeof (TUnitTemplateDestructibleScenery), true);

        //--------------------------
        //     MoverBase
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataMoverBase), true);

        //--------------------------
        //     Mover
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataMover), true);
        odx.RegisterType(typeof (TUnitTemplateMover), true);
        odx.RegisterType(typeof (TBrainMover), true);

        //--------------------------
        //     MoverShooter
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataMoverShooter), true);
        odx.RegisterType(typeof (TUnitTemplateMoverShooter), true);
        odx.RegisterType(typeof (TBrainMoverShooter), true);

        //--------------------------
        //     MoverHealer
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataMoverHealer), true);
        odx.RegisterType(typeof (TUnitTemplateMoverHealer), true);
        odx.RegisterType(typeof (TBrainMoverHealer), true);

        //--------------------------
        //     MoverTalker
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataMoverTalker), true);
        odx.RegisterType(typeof (TUnitTemplateMoverTalker), true);
        odx.RegisterType(typeof (TBrainMoverTalker), true);

        //--------------------------
        //     SceneryTalker
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataSceneryTalker), true);
        odx.RegisterType(typeof (TUnitTemplateSceneryTalker), true);
        odx.RegisterType(typeof (TBrainSceneryTalker), true);

        //--------------------------
        //     Flyer
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataFlyer), true);
        odx.RegisterType(typeof (TUnitTemplateFlyer), true);
        odx.RegisterType(typeof (TBrainFlyer), true);

        //--------------------------
        //     ScenarioTip
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataBalise), true);
        // The ScenarioTip heading covers the Balise data and template classes. The unit type
        // stored at /UTV/ScenarioTip is TUnitTypeScenarioTip, registered further down beside the
        // spawner.
        odx.RegisterType(typeof (TUnitTemplateBalise), true);

        //--------------------------
        //     BuildingTurret
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataBuildingTurret), true);
        odx.RegisterType(typeof (TUnitTemplateBuildingTurret), true);
        odx.RegisterType(typeof (TBrainBuildingTurret), true);

        //--------------------------
        //     Totem
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataTotem), true);
        odx.RegisterType(typeof (TUnitTemplateTotem), true);
        odx.RegisterType(typeof (TBrainTotem), true);

        //--------------------------
        //     Nexus
        //--------------------------
        odx.RegisterType(typeof (TFreeValueNexus), true);
        // Nexus registers TFreeValueNexus ahead of its data, template and brain trio. Avatar does
        // the same with TFreeValueXPWon.
        odx.RegisterType(typeof (TUnitTemplateDataNexus), true);
        odx.RegisterType(typeof (TUnitTemplateNexus), true);
        odx.RegisterType(typeof (TBrainNexus), true);

        //--------------------------
        //     ScenarioType
        //--------------------------
        odx.RegisterType(typeof (TScenarioTypeCommon), true);
        // All fifteen scenario classes that CreateGlobalObjects instantiates are registered here,
        // together with TScenarioTypeCommon. This list runs in a different order from the ids
        // assigned there.
        odx.RegisterType(typeof (TScenarioTypeDuel), true);
        odx.RegisterType(typeof (TScenarioTypeExitPoint), true);
        odx.RegisterType(typeof (TScenarioTypeDefense), true);
        odx.RegisterType(typeof (TScenarioTypeDestroyAll), true);
        odx.RegisterType(typeof (TScenarioTypeSkirmish3), true);
        odx.RegisterType(typeof (TScenarioTypeSkirmish4), true);
        odx.RegisterType(typeof (TScenarioTypeTotem2), true);
        odx.RegisterType(typeof (TScenarioTypeTotem3), true);
        odx.RegisterType(typeof (TScenarioTypeTotem4), true);
        odx.RegisterType(typeof (TScenarioTypeSearchExit), true);
        odx.RegisterType(typeof (TScenarioTypeSearchExitWithoutRandomUnit),
            true);
        odx.RegisterType(typeof (TScenarioTypeTotem5), true);
        odx.RegisterType(typeof (TScenarioTypeTotem6), true);
        odx.RegisterType(typeof (TScenarioTypeTotem7), true);
        odx.RegisterType(typeof (TScenarioTypeTotem8), true);

        //--------------------------
        //     UTVPolygon
        //--------------------------

        odx.RegisterType(typeof (TUnitTypePolygon), true);

        //--------------------------
        //     UTVSpawner
        //--------------------------
        odx.RegisterType(typeof (TUnitTypeSpawner), true);
        // TUnitTypeScenarioTip appears under the spawner heading. It is the class that
        // CreateGlobalObjects stores at /UTV/ScenarioTip.
        odx.RegisterType(typeof (TUnitTypeScenarioTip), true);
        odx.RegisterType(typeof (TBrainSpawner), true);

        //--------------------------
        //     UTVOrderSender
        //--------------------------
        odx.RegisterType(typeof (TUnitTypeOrderSender), true);
        odx.RegisterType(typeof (TBrainOrderSender), true);

        //--------------------------
        //     TUnitTypeProjectile
        //--------------------------
        odx.RegisterType(typeof (TUnitTypeProjectile), true);
        odx.RegisterType(typeof (TBrainProjectile), true);

        //--------------------------
        //     TUnitTypeCadaver
        //--------------------------
        odx.RegisterType(typeof (TUnitTypeCadaver), true);

        //--------------------------
        //     TUnitTemplateIndestructiblePeriodicTrap
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataIndestructiblePeriodicTrap),
            true);
        // Each trap kind registers the usual data, template and brain trio.
        odx.RegisterType(typeof (TUnitTemplateIndestructiblePeriodicTrap),
            true);
        odx.RegisterType(typeof (TBrainIndestructiblePeriodicTrap), true);

        //--------------------------
        //     TUnitTemplateDestructibleOneShotTrap
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataDestructibleOneShotTrap),
            true);
        odx.RegisterType(typeof (TUnitTemplateDestructibleOneShotTrap), true);
        odx.RegisterType(typeof (TBrainDestructibleOneShotTrap), true);

        //--------------------------
        //     TUnitTemplateArtifact
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataArtifact), true);
        // TUnitTemplateArtifact is the class of the object that CreateGlobalObjects stores at
        // /UTV/Artifact and that FinishGlobalObjects fetches back.
        odx.RegisterType(typeof (TUnitTemplateArtifact), true);
        odx.RegisterType(typeof (TBrainArtifact), true);

        //--------------------------
        //     TUnitTemplateIndestructibleResourceStable
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataIndestructibleResourceStable),
            true);
        odx.RegisterType(typeof (TUnitTemplateIndestructibleResourceStable),
            true);

        //--------------------------
        //     TUnitTemplateDestructibleResourceStable
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataDestructibleResourceStable),
            true);
        odx.RegisterType(typeof (TUnitTemplateDestructibleResourceStable),
            true);

        //--------------------------
        //     TUnitTemplateDestructibleResourcePeriodic
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataDestructibleResourcePeriodic),
            true);
        odx.RegisterType(typeof (TUnitTemplateDestructibleResourcePeriodic),
            true);
        odx.RegisterType(typeof (TBrainDestructibleResourcePeriodic), true);

        //--------------------------
        //     TUnitTemplateBonus
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataBonus), true);
        odx.RegisterType(typeof (TUnitTemplateBonus), true);
        odx.RegisterType(typeof (TBrainBonus), true);

        //--------------------------
        //     TUnitTemplateMoverKamikaze
        //--------------------------
        odx.RegisterType(typeof (TUnitTemplateDataMoverKamikaze), true);
        odx.RegisterType(typeof (TUnitTemplateMoverKamikaze), true);
        odx.RegisterType(typeof (TBrainMoverKamikaze), true);

        //--------------------------
        //     TUnitTemplateDataAvatar
        //--------------------------
        odx.RegisterType(typeof (TFreeValueXPWon), true);
        odx.RegisterType(typeof (TUnitTemplateDataAvatar), true);
        odx.RegisterType(typeof (TUnitTemplateAvatar), true);
        odx.RegisterType(typeof (TBrainAvatar), true);
      }
      //--------------------------
      //     Achievement
      //--------------------------
      odx.RegisterType(typeof (TAchievementCommon), true);
      // TAchievementCommon is registered first, followed by eighteen specific achievement kinds.
      // TArtifactBox is registered in the middle of them, just before
      // TAchievementAvatarArtifactListUsage.
      odx.RegisterType(typeof (TAchievementKillUnits), true);
      odx.RegisterType(typeof (TAchievementKillUnitsWithSpecificWeapon), true);
      odx.RegisterType(typeof (TAchievementKillSpecificUnits), true);
      odx.RegisterType(typeof (TAchievementMapWon), true);
      odx.RegisterType(typeof (TAchievementMapFinished), true);
      odx.RegisterType(typeof (TAchievementAvatarKilled), true);
      odx.RegisterType(typeof (TAchievementAvatarLevel), true);
      odx.RegisterType(typeof (TAchievementAvatarGoldFound), true);
      odx.RegisterType(typeof (TAchievementAvatarDiamondWon), true);
      odx.RegisterType(typeof (TAchievementAvatarArtifactUsage), true);
      odx.RegisterType(typeof (TArtifactBox), true);
      odx.RegisterType(typeof (TAchievementAvatarArtifactListUsage), true);
      odx.RegisterType(typeof (TAchievementAvatarArtifactSell), true);
      odx.RegisterType(typeof (TAchievementAvatarPlayCasino), true);
      odx.RegisterType(typeof (TAchievementCampaignFinished), true);
      odx.RegisterType(typeof (TAchievementPercentCompleted), true);
      odx.RegisterType(typeof (TAchievementSurvivalBestTime), true);
      odx.RegisterType(typeof (TAchievementHasBoughtGold), true);
      odx.RegisterType(typeof (TAchievementHasBoughtDiamond), true);

      //--------------------------
      //     NumberGetter
      //--------------------------
      odx.RegisterType(typeof (TNumberGetterFurtivityRadius), true);
      odx.RegisterType(typeof (TNumberGetterShootRadius), true);
      odx.RegisterType(typeof (TNumberGetterSplashRadius), true);
      odx.RegisterType(typeof (TNumberGetterVisionRadius), true);
    }
  }
}
