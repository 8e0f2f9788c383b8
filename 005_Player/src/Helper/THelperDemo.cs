/*
 * Builds an avatar with id 0 from loaded resources. It takes static-info record 2, or record 5 in
 * arcade mode, equips that record's weapon, and in arcade mode adds the record's starting
 * artifacts while bag space remains. It then sets base characteristics and randomly raises skills.
 * The loop stops once the skill total reaches the smaller of the avatar's level and its possible
 * skill total, or after 1000 passes. Finally it requests the unit type and each artifact the
 * equipment depends on before returning.
 */
using System;
using System.Linq;


using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.Avatar;


using Message.Avatar;
using Client.Loader;
using Player.Avatar;
using UnitTemplate.UnitType;
using Message.Ressource;

namespace Player.Helper
{
    public class THelperDemo : TSuper
    {
        public static TAvatar CreateDemoAvatar(IRessourceLoaderClient ressourceLoaderClient)
        {
            #region gain d'item
            TAvatarStaticInfo avatarSTi = ressourceLoaderClient.DicoIdToAvatarStaticInfo[2];

            if (TStorageSingleton.GetSingleton().IsArcadeMode)
            {
                avatarSTi = ressourceLoaderClient.DicoIdToAvatarStaticInfo[5];
            }

            TAvatar avatar = new TAvatar(0, "Demo User", DateTime.UtcNow, 5, 5000, avatarSTi);
            
            //equipment

            TODXTypeData data = TODX.GetSingleton().GetTypeData(avatarSTi.EquipmentClassname);

            // The equipment object is created by type name from the static info's
            // EquipmentClassname, so its concrete type is set by data.
            TEquipment equipment = data.CreateObject<TEquipment>(false);

            equipment.Bag = new TList<TEquipmentItem>();

            TArtifact  artifactWeapon = ressourceLoaderClient.GetArtifact(avatarSTi.IdArtifactWeapon);
            
            equipment.AddWeapon(artifactWeapon, new TArtifactInstance(avatarSTi.IdArtifactWeapon), false);

            if (TStorageSingleton.GetSingleton().IsArcadeMode)
            {
                if (avatarSTi != null && avatarSTi.ArtifactList != null && avatarSTi.ArtifactList.ArtifactList != null)
                {
                    foreach (TArtifactQuantity artifactQuantity in avatarSTi.ArtifactList.ArtifactList)
                    {
                        TArtifact artifact = ressourceLoaderClient.GetArtifact(artifactQuantity.IdArtifact);

                        // Bag space is checked before each addition. An item that does not fit is
                        // skipped while the loop goes on to the next one, and each addition
                        // replaces equipment with a clone.
                        if (equipment.AvailableSizeOfBag(ressourceLoaderClient) > 0)
                        {
                            equipment = equipment.CloneAndAddArtifact(new TArtifactInstance(artifactQuantity.IdArtifact), artifact, artifactQuantity.Quantity);
                        }
                    }
                }
            }
            #endregion
            
            #region caracteristic
            // The four base stats start at 1 and the three XP values at 100.
            TCaracteristics caracteristic = new TCaracteristics();

            caracteristic.Agility = 1;
            caracteristic.Strength = 1;
            caracteristic.Intelligence = 1;
            caracteristic.Endurance = 1;

            caracteristic.XPAttackMagic = 100;
            caracteristic.XPMelee = 100;
            caracteristic.XPProjectile = 100;

            #endregion
            #region Skill
            //nous cherchons les skills selon l'unité disponible
            TBonusAndSkillArray BonusAndSkillArray = null;
            {
                // The skill table comes from the IsAvatar out parameter. If the cache returns no
                // element or IsAvatar leaves it null, the whole skill section is skipped and
                // SkillList is not set here.
                TUnitTypeCacheElement element = ressourceLoaderClient.GetUnitType_IFP(avatar.AvatarStaticInfo.IdUnitTypeVer, null);
                if (element != null)
                {
                    element.GetOrCreateUnitType().IsAvatar(out BonusAndSkillArray);
                }
            }
            if (BonusAndSkillArray != null)
            {
                //nous initialisons
                caracteristic.SkillList = new TList<TBonusAndSkillLevel>();
                
                //le premier niveau des skill point
                if (TStorageSingleton.GetSingleton().IsArcadeMode && BonusAndSkillArray.CategoryList.Count > 0)
                {
                    // In arcade mode, the first type of the first category starts at level 1
                    // before the random fill.
                    if (BonusAndSkillArray.CategoryList[0].TypeList.Count > 0)
                    {
                        //prise en charge du niveau 1
                        TBonusAndSkillLevel element = new TBonusAndSkillLevel();
                        element.CategoryNameToTranslate = BonusAndSkillArray.CategoryList[0].CategoryNameToTranslate;
                        element.TypeNameToTranslate = BonusAndSkillArray.CategoryList[0].TypeList[0].TypeNameToTranslate;
                        element.Level = 1;
                        caracteristic.SkillList.Add(element);
                    }
                }
                //nous remplissons jusquà atteindre le niveau de l'avatar
                int cptForSafety = 0;
                // The target is the smaller of the avatar's level and its possible skill total.
                // cptForSafety ends the loop after 1000 passes even when picks keep landing on
                // empty categories or maxed skills.
                while(caracteristic.SkillValuesAlreadyIncreased(TStorageSingleton.GetSingleton().IsArcadeMode) < Math.Min(avatar.Level, new TAvatarContainer(avatar).TotalSkillLevelPossible(ressourceLoaderClient)) && cptForSafety < 1000)
                {
                    cptForSafety++;
                    if (BonusAndSkillArray.CategoryList.Count > 0)
                    {
                        //prise en charge
                        TBonusAndSkillCategory category = BonusAndSkillArray.CategoryList[TSuper.RandomIntBetweenZeroAnd(BonusAndSkillArray.CategoryList.Count)];
                        if (category.TypeList.Count > 0)
                        {
                            TBonusAndSkillType type = category.TypeList[TSuper.RandomIntBetweenZeroAnd(category.TypeList.Count)];
                            
                            bool isFound = false;
                            
                            foreach(TBonusAndSkillLevel myElement in caracteristic.SkillList)
                            {
                                if (myElement.CategoryNameToTranslate == category.CategoryNameToTranslate && myElement.TypeNameToTranslate == type.TypeNameToTranslate)
                                {
                                    isFound = true;

                                    // A matching skill is raised only while its level is below the
                                    // last index of its LevelList, so picking a maxed skill spends
                                    // a pass without adding anything.
                                    if (myElement.Level < type.LevelList.Count - 1)
                                    {
                                        myElement.Level++;
                                    }
                                }
                            }
                            
                            // A pair not yet in the list is added at level 1.
                            if (!isFound)
                            {
                                TBonusAndSkillLevel element = new TBonusAndSkillLevel();
                                element.CategoryNameToTranslate = category.CategoryNameToTranslate;
                                element.TypeNameToTranslate = type.TypeNameToTranslate;
                                element.Level = 1;
                                caracteristic.SkillList.Add(element);
                            }
                        }
                    }
                }
            }
            #endregion caracteristics
            
            avatar.Equipment = equipment;
            avatar.Caracteristics = caracteristic;

            //nous allumons les unittype
            ressourceLoaderClient.GetUnitType_IFP (avatar.AvatarStaticInfo.IdUnitTypeVer, null);

            // Runs after the equipment is assigned to the avatar, so the dependencies requested
            // are those of the final bag and weapon.
            foreach (int idArtifact in avatar.Equipment.GetArtifactDependencies())
            {
                ressourceLoaderClient.GetArtifact_IFP(idArtifact, null);
            }

            return avatar;
        }
    }
}
