/*
 * Draws an avatar's combat summary panel. The upper area shows damage, critical chance and armor
 * for the current weapon or for bare hands, and the lower area shows the equipment's bonuses to
 * four characteristics. The constructor resolves the avatar's unit type template once and keeps it
 * as the source of initial characteristics, and OnGUI redraws everything each frame. Every icon
 * button opens the same combat help dialog through Help.
 */
using System;
using Client.Loader;
using Common;
using Common.Avatar;
using Common.Unit;
using Loader;
using Message.Ressource;
using Player.Avatar;
using UnityEngine;
using UnitTemplate.Common;


namespace Controls
{
	public class TAvatarCombat : TControlWithControlList
	{
		private TAvatarContainer m_AvatarContainer;
		/// <summary>
		/// Template data of the avatar's unit type, cast to the interface; null when the template
		/// does not implement it, and then OnGUI skips the characteristics section.
		/// </summary>
		private Common.Avatar.IGetInitialCaracteristics m_GetInitialCaracteristics;
		
		public TAvatarCombat(Rect rect, TAvatarContainer avatarContainer) : base(rect)
		{
			m_AvatarContainer = avatarContainer;
			TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer, null);
			// The "as" cast yields null instead of throwing when the template data is of another
			// type.
			m_GetInitialCaracteristics = unitTypeCacheElement.UnitTemplateData as Common.Avatar.IGetInitialCaracteristics;
		}

        protected override void OnGUI()
        {
            DrawControls();
            // The two height fractions add up to 1, so the combat block fills the top part and the
            // characteristics fill the rest.
            DrawCombatDetailed(InGameGUI.THelperRect.SubRect(MyRect, 0, 0, 1, 0.5555556f));
            if (m_GetInitialCaracteristics != null)
            {
                DrawCaracteristics(InGameGUI.THelperRect.SubRect(MyRect, 0, 0.5555556f, 1, 0.44444442f));
            }
        }

		private void DrawCombatDetailed(Rect rect)
		{
			Rect rectLine;
			// Each row is 20% of the block's height; SubRectSquaredLeft returns a square icon area
			// on the left and gives the remaining label area through the out parameter.
			Rect btnRect = InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(rect,0,0,1, 0.2f), out rectLine);
			Rect rectLine2;
			Rect btnRect2 = InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(rect,0,0.2f,1, 0.2f), out rectLine2);

			// Only one-weapon and weapon-and-shield equipment expose a current weapon; other
			// equipment types, or an empty weapon slot, fall through to the bare-hand melee
			// branch.
			TArtifactInstance artifactInstance=null;
			if (m_AvatarContainer.Equipment is TEquipmentOneWeapon)
			{
				TEquipmentOneWeapon equipmentOneWeapon = m_AvatarContainer.Equipment as TEquipmentOneWeapon;
				artifactInstance = equipmentOneWeapon.CurrentWeaponArtifactInstance;
			} else if (m_AvatarContainer.Equipment is TEquipmentWeaponAndShield)
			{
				TEquipmentWeaponAndShield equipmentWeaponAndShield = m_AvatarContainer.Equipment as TEquipmentWeaponAndShield;
				artifactInstance = equipmentWeaponAndShield.CurrentWeaponArtifactInstance;
			}

			if (artifactInstance!=null)
			{
				TArtifact artifact=Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);
				// The weapon depends on the instance's echelon; when there is none for it, neither
				// the damage row nor the critical row is drawn, while the armor rows below still
				// are.
				TWeapon weapon=artifact.GetWeaponOrNull(artifactInstance.Echelon);
				if (weapon!=null)
				{
					// From here on the weapon used for display is the one returned after applying
					// the avatar's characteristics and equipment.
					weapon=m_AvatarContainer.Caracteristics.ModifyWeaponWithAvatarCarac(weapon, m_AvatarContainer.Equipment, m_GetInitialCaracteristics, TLoaderSingleton.GetSingleton().RessourceLoader, true);

					// Multiplicative factor that starts at the neutral value 1 and is passed to
					// GetDynamicInfo below.
					double damageBonusPercent=1;

					TUnitTypeCacheElement unitTypeCacheElement = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer, null);
					TBonusAndSkillArray bonusAndSkill;
					// IsAvatar fills bonusAndSkill through its out parameter; the loops below read
					// the skill tree from it.
					unitTypeCacheElement.GetOrCreateUnitType().IsAvatar(out bonusAndSkill);

					if (unitTypeCacheElement != null)
					{
						TCaracteristics caracteristics = m_AvatarContainer.Caracteristics;
						if (caracteristics != null && caracteristics.SkillList!=null)
						{
							// Each learned skill is matched to the tree by equal category and type
							// names, and its Level must lie between 1 and LevelList.Count so that
							// Level - 1 is a valid index; a level of 0 or one past the list is
							// ignored.
							for (int i = 0; i < bonusAndSkill.CategoryList.Count; i++)
							{
								TBonusAndSkillCategory bonusAndSkillCategory = bonusAndSkill.CategoryList[i];
								for (int j = 0; j < bonusAndSkillCategory.TypeList.Count; j++)
								{
									TBonusAndSkillType bonusAndSkillType = bonusAndSkillCategory.TypeList[j];
									for (int k = 0; k < caracteristics.SkillList.Count; k++)
									{
										TBonusAndSkillLevel bonusAndSkillLevel = caracteristics.SkillList[k];
										if (bonusAndSkillCategory.CategoryNameToTranslate == bonusAndSkillLevel.CategoryNameToTranslate && bonusAndSkillType.TypeNameToTranslate == bonusAndSkillLevel.TypeNameToTranslate && bonusAndSkillLevel.Level > 0 && bonusAndSkillLevel.Level <= bonusAndSkillType.LevelList.Count)
										{
											TBonus bonus = bonusAndSkillType.LevelList[bonusAndSkillLevel.Level - 1].GetBonus();
											if (bonus != null && bonus is TBonusCharm)
											{
												TCharmType charmType = ((TBonusCharm) bonus).CharmType;
												if (charmType is TCharmTypeDamageBonus)
												{
													// Charms compound instead of adding: skills with 10
													// and 20 percent give 1.10 * 1.20 = 1.32, which is
													// +32% rather than +30%.
													damageBonusPercent *= (100.0+((TCharmTypeDamageBonus)charmType).DamageBonusPercent)/100.0;
												}
											}
										}
									}
								}
							}
						}

					}


					if (InGameGUI.THelperGUI.Button(btnRect, weapon.XPCategory.Icon()))
					{
						this.Help();
					}
					
					TDynamicInfoItem info = weapon.GetDynamicInfo(damageBonusPercent);
					InGameGUI.THelperGUI.Label(rectLine, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Damage {0}", info.ToDisplayableString()));

					// The cast drops the fraction, so a critical value of 12.7 is shown as 12%.
					int damage2 = (int) weapon.PercentCritical;
					if (InGameGUI.THelperGUI.Button(btnRect2, TConst.GetSingleton().Image.Unit.CriticalDamageIcon))
					{
						this.Help();
					}
					InGameGUI.THelperGUI.Label(rectLine2, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Critical {0}%", damage2));
				}
			}
			else
			{
				if (InGameGUI.THelperGUI.Button(btnRect, TConst.GetSingleton().Image.Unit.IconMelee))
				{
					this.Help();
				}
				// Current Strength and Damage plus the equipment's bonuses to both, later scaled
				// by TCaracteristics.BONUS_DAMAGE.
				int damageWithBonusValue = m_AvatarContainer.Caracteristics.Strength + m_AvatarContainer.Equipment.BonusStrength(TLoaderSingleton.GetSingleton().RessourceLoader) + m_AvatarContainer.Caracteristics.Damage + m_AvatarContainer.Equipment.BonusDamage(TLoaderSingleton.GetSingleton().RessourceLoader);
				int baseDamageValue = 1+m_GetInitialCaracteristics.GetStrength()+m_GetInitialCaracteristics.GetDamage()+ damageWithBonusValue*TCaracteristics.BONUS_DAMAGE;
				int percentLevelMelee=m_AvatarContainer.Caracteristics.GetLevel(m_AvatarContainer.Caracteristics.XPMelee);
				// The melee level acts as a percentage increase and the result is floored: a base
				// of 21 at level 50 gives 21 * 1.5 = 31.5, shown as 31.
				double damageDouble=baseDamageValue*((100+percentLevelMelee)/100.0);
				baseDamageValue=(int) Math.Floor(damageDouble);
				InGameGUI.THelperGUI.Label(rectLine, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Damage {0}", baseDamageValue));

				// Without a weapon the critical row shows only the equipment's critical bonus.
				int percentCriticalBonus = m_AvatarContainer.Equipment.BonusPercentCritical(TLoaderSingleton.GetSingleton().RessourceLoader);
				if (InGameGUI.THelperGUI.Button(btnRect2, TConst.GetSingleton().Image.Unit.CriticalDamageIcon))
				{
					this.Help();
				}
				InGameGUI.THelperGUI.Label(rectLine2, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Critical {0}%", percentCriticalBonus));
			}

			TArmor armor = m_AvatarContainer.CurrentArmor(TLoaderSingleton.GetSingleton().RessourceLoader);
			// With no armor a single third row shows 0; otherwise the armor's document is drawn
			// over the remaining 60% of the block, with Help passed as its click callback.
			if (armor == null)
			{
				btnRect = InGameGUI.THelperRect.SubRectSquaredLeft(InGameGUI.THelperRect.SubRect(rect,0,0.4f,1, 0.2f), out rectLine);
				if (InGameGUI.THelperGUI.Button(btnRect, TConst.GetSingleton().Image.Unit.ArmorIcon))
				{
					this.Help();
				}
				string label= Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Armor {0}", 0);
				InGameGUI.THelperGUI.Label(rectLine, label);
			}
			else
			{
				// affichage du contenu de l'armure
				Common.Interface.TInterfaceBuilder interfaceBuilder = armor.CreateArmorSynthetic().GetDoc(TLoaderSingleton.GetSingleton().RessourceLoader, false);
				ConcreteInterfaceBuilder.TConcreteInterfaceBuilder concreteInterfaceBuilder = interfaceBuilder.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder>();
				TConcreteInterfaceBuilderViewer.Draw(InGameGUI.THelperRect.SubRect(rect,0,0.4f,1, 0.6f), interfaceBuilder, concreteInterfaceBuilder, 3, false, Help);
			}
		}

		private void Help()
		{
			// The help tab uses a rectangle of 80% by 60% at offset (0.1, 0.2); the dialog is
			// created with the current scene before the tab is filled.
			TTabHelp tabHelp = new Help.TTabHelpAvatarCombat(InGameGUI.THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.6f), m_AvatarContainer);
			new TTabDialog(Player.TScene.CurrentScene, tabHelp);
			tabHelp.Fill();

		}


		private void DrawCaracteristic(Rect rectLine, int icon, double value, string translatedName)
		{
			Rect btnRect;
			// The out rectangle named btnRect is the area to the right of the icon, and it
			// receives the label text.
			if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.SubRectSquaredLeft(rectLine, out btnRect), icon))
			{
				this.Help();
			}
			// Non-negative values get an explicit "+", and negatives already carry their minus
			// sign; "F0" rounds to a whole number, so 2.6 shows "+3", -1.4 shows "-1" and 0 shows
			// "+0".
			if (value>=0)
			{
				InGameGUI.THelperGUI.Label(btnRect, translatedName+" +" + value.ToString("F0")); 
			}
			else
			{
				InGameGUI.THelperGUI.Label(btnRect, translatedName+" " + value.ToString("F0")); 
			}
		}

		private void DrawCaracteristics(Rect rect)
		{
			// Four rows of equal height, each a quarter of the section; the damage row takes its
			// icon and translation key from the avatar's static info instead of fixed constants.
			Rect rectLine = InGameGUI.THelperRect.SubRect(rect,0,0,1, 0.25f);
			DrawCaracteristic(rectLine, TConst.GetSingleton().Image.Unit.AgilityIcon, m_AvatarContainer.Equipment.BonusAgility(TLoaderSingleton.GetSingleton().RessourceLoader), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Dexterity"));
			rectLine = InGameGUI.THelperRect.SubRect(rect,0,0.25f,1, 0.25f);
			DrawCaracteristic(rectLine, m_AvatarContainer.GetAvatarStaticInfo().DamageIcon, m_AvatarContainer.Equipment.BonusDamage(TLoaderSingleton.GetSingleton().RessourceLoader), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_AvatarContainer.GetAvatarStaticInfo().DamageName));
			rectLine = InGameGUI.THelperRect.SubRect(rect,0,0.5f,1, 0.25f);
			DrawCaracteristic(rectLine, TConst.GetSingleton().Image.Unit.LuckIcon, m_AvatarContainer.Equipment.BonusLuck(TLoaderSingleton.GetSingleton().RessourceLoader), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Luck"));
			rectLine = InGameGUI.THelperRect.SubRect(rect,0,0.75f,1, 0.25f);
			DrawCaracteristic(rectLine, TConst.GetSingleton().Image.Unit.WisdomIcon, m_AvatarContainer.Equipment.BonusWisdom(TLoaderSingleton.GetSingleton().RessourceLoader), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Wisdom"));
		}
	}
	
}
