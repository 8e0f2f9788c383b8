/*
 * Static helpers for artifact presentation, spawning and pricing. The quality mappers turn an
 * instance quality into an image id, a background image id, a string or a color, and Epic shares
 * the default branch with any unlisted value. SpawnArtifactFromClient builds one command batch
 * that creates a spawner unit held in local variable 1 and sets its properties. It also embeds a
 * serialized second batch from PrepareCommand, which sets the artifact instance and the NoXP flag.
 * MultiplyPriceWithEchelon is the scaling the dealer code applies to sell prices and special
 * offers, with LevelToEchelon supplying the echelon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Avatar;
using Common.CommandProtocol;
using Common.Unit;
using Common.ODX;
using Common.CommandBase;
using Common.Base;
using Common.World;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using UnitTemplate.UnitType;

namespace Player.Helper
{
    public class THelperArtifact
    {
        public static int QualityAsImage(EArtifactInstanceQuality quality)
        {
            switch (quality)
            {
                case EArtifactInstanceQuality.Common: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactCommon;
                case EArtifactInstanceQuality.Uncommon: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactUnCommon;
                case EArtifactInstanceQuality.Rare: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactRare;
                case EArtifactInstanceQuality.Legendary: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactLegendary;
                default: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactEpic;
            }
        }

        public static int QualityAsBackgroundImage(EArtifactInstanceQuality quality)
        {
            switch (quality)
            {
                case EArtifactInstanceQuality.Common: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactCommonBackground;
                case EArtifactInstanceQuality.Uncommon: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactUnCommonBackground;
                case EArtifactInstanceQuality.Rare: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactRareBackground;
                case EArtifactInstanceQuality.Legendary: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactLegendaryBackground;
                default: return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactEpicBackground;
            }
        }
        
        /// <summary>
        /// Only 0 and 1 are tested, so 2, larger values and negative echelons all map to the third
        /// tier image.
        /// </summary>
        public static int EchelonAsImage(int echelon)
        {
            if (echelon == 0)
            {
                return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactTier1;
            }
            else if (echelon == 1)
            {
                return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactTier2;
            }
            else
            {
                return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ArtifactTier3;
            }
        }

        /// <summary>
        /// Returns the quality name as a fixed string; QualityAsSmallString returns the same names
        /// with a Small_ prefix.
        /// </summary>
        public static string QualityAsString(EArtifactInstanceQuality quality)
        {
            switch (quality)
            {
                case EArtifactInstanceQuality.Common: return "Common";
                case EArtifactInstanceQuality.Uncommon: return "Uncommon";
                case EArtifactInstanceQuality.Rare: return "Rare";
                case EArtifactInstanceQuality.Legendary: return "Legendary";
                default: return "Epic";
            }
        }

        public static string QualityAsSmallString(EArtifactInstanceQuality quality)
        {
            switch (quality)
            {
                case EArtifactInstanceQuality.Common: return "Small_Common";
                case EArtifactInstanceQuality.Uncommon: return "Small_Uncommon";
                case EArtifactInstanceQuality.Rare: return "Small_Rare";
                case EArtifactInstanceQuality.Legendary: return "Small_Legendary";
                default: return "Small_Epic";
            }
        }

        /// <summary>
        /// All colors are fully opaque ARGB: white, green, blue, a gold tone for Legendary, and
        /// magenta for Epic and the default.
        /// </summary>
        public static Common.Geom.TColor QualityAsColor(EArtifactInstanceQuality quality)
        {
            switch (quality)
            {
                case EArtifactInstanceQuality.Common: return TColor.FromArgb(255, 255, 255, 255);
                case EArtifactInstanceQuality.Uncommon: return TColor.FromArgb(255, 0, 255, 0);
                case EArtifactInstanceQuality.Rare: return TColor.FromArgb(255, 0, 0, 255);
                case EArtifactInstanceQuality.Legendary: return TColor.FromArgb(255, 236, 198, 54);
                default: return TColor.FromArgb(255, 255, 0, 255);
            }
        }

        /// <summary>
        /// Builds and sends one batch in order. It creates the spawner unit unstarted and names it
        /// /UTV/Artifact. It writes empty lists to its auto-attached unit types and kills, sets its
        /// limit radius to 3, and stores the serialized follow-up commands. Finally it starts the
        /// unit, so every property is set before TCommandStartUnit runs.
        /// </summary>
        public static void SpawnArtifactFromClient(Common.Unit.ISendAIRequest sendAIRequest, TWorld world, TVector2D position, TArtifactInstance artifactInstance, bool noXP)
        {
            TCommandWithLocalVariable command = new TCommandWithLocalVariable();

            command.List = new TList<TCommandAtomic>();

            #region Artifact
            TCommandCreateUnit commandArtifact = new TCommandCreateUnit();

            commandArtifact.MatrixPosition = position;
            commandArtifact.MatrixOrientation = new TVector2D(1.0, 0.0);
            commandArtifact.MatrixScale = 1.0;
            commandArtifact.PeopleId = 1;
            commandArtifact.Started = false;
            commandArtifact.UnitType = TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>("/UTV/Spawner");
            // Local variable 1 is how each later command in the batch refers to the unit created
            // here.
            commandArtifact.LocalVariableId = 1;

            command.List.Add(commandArtifact);
            #endregion

            #region NameArtifact
            TCommandSetPropertyString commandNameArtifact = new TCommandSetPropertyString();
            commandNameArtifact.UnitLocalVariableId = 1;
            // Property indices come from the spawner type's property list, so they depend on that
            // type's property order in the ODX database.
            commandNameArtifact.PropertyIndice = commandArtifact.UnitType.PropertyList.IndexOf(TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/UnitName"));
            commandNameArtifact.TargetString = "/UTV/Artifact";

            command.List.Add(commandNameArtifact);
            #endregion

            #region UnitType
            TCommandSetPropertyIntList commandUnitType = new TCommandSetPropertyIntList();
            commandUnitType.UnitLocalVariableId = 1;
            commandUnitType.PropertyIndice = commandArtifact.UnitType.PropertyList.IndexOf(TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/AutoAttachedUnitType"));
            // Writes an empty int list, converted to its string form, into the property.
            commandUnitType.IntListAsString = THelperIntList.ConvertToString(new TList<int>());

            command.List.Add(commandUnitType);
            #endregion
            
            #region Kills
            // Reuses the variable for a second, separate command object that is also added to the
            // batch.
            commandUnitType = new TCommandSetPropertyIntList();
            commandUnitType.UnitLocalVariableId = 1;
            commandUnitType.PropertyIndice = commandArtifact.UnitType.PropertyList.IndexOf(TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/Kills"));
            commandUnitType.IntListAsString = THelperIntList.ConvertToString(new TList<int>());

            command.List.Add(commandUnitType);
            #endregion

            #region LimitRadius
            TCommandSetPropertyDouble commandLimitRadius = new TCommandSetPropertyDouble();
            commandLimitRadius.UnitLocalVariableId = 1;
            commandLimitRadius.PropertyIndice = commandArtifact.UnitType.PropertyList.IndexOf(TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/LimitRadius"));
            commandLimitRadius.TargetDouble = 3;

            command.List.Add(commandLimitRadius);
            #endregion

            #region CommandOnSpawnedUnit
            // These commands are stored as a string in the CommandOnSpawnedUnit property instead
            // of running now. Their property indices come from the /UTV/Artifact type, not from
            // the spawner type.
            TCommandWithLocalVariable subCommand =  new TCommandWithLocalVariable();

            subCommand.List = new TList<TCommandAtomic>();
            subCommand.List.AddRange( PrepareCommand(artifactInstance, noXP).ToArray());
                        
            //nous sérialisons la suite
            string commandOnSpawn = TODX.GetSingleton().SerializeObjectToString(subCommand, new Common.ODX.TODXSerializer(Common.ODX.TODX.GetSingleton(), true));

            TCommandSetPropertyString commandCommand = new TCommandSetPropertyString();
            commandCommand.UnitLocalVariableId = 1;
            commandCommand.PropertyIndice = commandArtifact.UnitType.PropertyList.IndexOf(TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/CommandOnSpawnedUnit"));
            commandCommand.TargetString = commandOnSpawn;

            command.List.Add(commandCommand);
            #endregion

            TCommandStartUnit commandStart = new TCommandStartUnit();
            commandStart.UnitLocalVariableId = 1;

            command.List.Add(commandStart);

            // This is the only call that sends anything, and the whole batch goes out as one
            // request.
            sendAIRequest.SendAIRequest(command);
        }

        /// <summary>
        /// Returns two commands with no unit variable set: one sets the artifact instance object
        /// and one sets the NoXP flag. Each uses a property index taken from the /UTV/Artifact
        /// type.
        /// </summary>
        public static TList<TCommandAtomicOnUnit> PrepareCommand(TArtifactInstance artifactInstance, bool noXP)
        {
            TList<TCommandAtomicOnUnit> result = new TList<TCommandAtomicOnUnit>();

            TCommandSetPropertyObject commandArtifactInstance = new TCommandSetPropertyObject();
            commandArtifactInstance.TargetObject = artifactInstance;
            commandArtifactInstance.PropertyIndice = TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>("/UTV/Artifact").PropertyList.IndexOf(TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/ArtifactInstance"));
            result.Add(commandArtifactInstance);

            TCommandSetPropertyBool commandNoXP = new TCommandSetPropertyBool();
            commandNoXP.TargetBool = noXP;
            commandNoXP.PropertyIndice = TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>("/UTV/Artifact").PropertyList.IndexOf(TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/NoXP"));
            result.Add(commandNoXP);

            return result;
        }
        
        /// <summary>
        /// Delegates to TUnitTemplateArtifact. The dealer code passes the result to
        /// MultiplyPriceWithEchelon and to the echelon increase on special offers.
        /// </summary>
        public static int LevelToEchelon(int avatarLevel)
        {
            return TUnitTemplateArtifact.LevelToEchelon(avatarLevel);
        }

        /// <summary>
        /// Uses integer math, multiplying before dividing: echelon 1 adds 20% and echelon 2 adds
        /// 40%, both rounded down. For example, price 7 at echelon 1 gives 42 / 5 = 8. Any other
        /// echelon, negative ones included, multiplies the price by 100.
        /// </summary>
        public static int MultiplyPriceWithEchelon(int price, int echelon)
        {
            if (echelon == 0)
            {
                return price;
            }
            else if (echelon == 1)
            {
                return (price * 6) / 5;
            }
            else if (echelon == 2)
            {
                return (price * 7) / 5;
             }
            else
            {
                return price * 100;
            }
        }
    }
}
