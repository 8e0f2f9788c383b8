/*
 * Damages a target unit from one of four exclusive sources: a flat amount, a share of the
 * shooter's weapon damage, or a share of the target's current or maximum life. DoIt computes the
 * amount and raises it to at least one point when a source is set. It lowers the amount for
 * targets of the shooter's own people, then removes life through THelperPV. Afterwards it credits
 * any kill and drains life and mana back to the shooter. GetDoc builds an icon-and-text line and
 * adds a row below it for each drain.
 */
using System;

using Common.Avatar;
using Common.CommandIA;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;

using Message.Ressource;

namespace UnitTemplate.Common
{
	[ODXDoc(Name = "Damage", Tip = "Damage target unit.")]
	public class TActionOnUnit_Damage : TActionOnUnit
	{
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 10000, Tip = "Damage amount applied to unit.")]
		[ODX]
		public double Damage;
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Ramdom damage in percent of given damage.")]
		[ODX]
		public double DamagePercentRandom;
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Damage amount applied to unit, compared to shooter current weapon.")]
		[ODX]
		public double ProportionDamage;
		[ODX]
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Damage amount applied to unit, compared to its current life.")]
		public double ProportionLifeDamage;
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Damage amount applied to unit, compared to its maximum life.")]
		[ODX]
		public double ProportionMaxLifeDamage;
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Amount of Life given to shooter for each damage point done.")]
		[ODX]
		public double LifeDrainMultiplicatorPercent;
		[ODX]
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Amount of Mana given to shooter for each damage point done.")]
		public double ManaDrainMultiplicatorPercent;

		/// <summary>
		/// Counts how many of the four damage sources are non-zero and rejects more than one.
		/// Having all four at zero passes, and DamagePercentRandom and the drain fields are not
		/// counted.
		/// </summary>
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk2(out string error)
		{
			int i = 0;
			if (Damage != 0)
				i++;
			if (ProportionDamage != 0)
				i++;
			if (ProportionLifeDamage != 0)
				i++;
			if (ProportionMaxLifeDamage != 0)
				i++;

			if (i > 1)
			{
				error =
					"Damage and ProportionDamage and ProportionLifeDamage and ProportionMaxLifeDamage can't be defined together";
				return false;
			}

			error = null;
			return true;
		}

		public TActionOnUnit_Damage()
		{ }

		public override bool DoIt(TUnit shooterUnit, TUnit targetUnit)
		{
			// The action goes ahead only when the target is a soldier or no drain is set. A
			// non-soldier target with a drain set returns false before any damage is dealt.
			bool remove = targetUnit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier ||
				(ManaDrainMultiplicatorPercent == 0 && LifeDrainMultiplicatorPercent == 0);
			if (remove == false)
				return false;

			// The flat and weapon branches share this one random draw. The factor (100 - R +
			// 2·R·ran) / 100 spans 1 - R/100 to 1 + R/100. For example, Damage 100 with R 20 and
			// ran 0.25 gives 100 × 90 / 100 = 90.
			double ran = RandomDoubleBetweenZeroAndOne();

			int damage = 0;
			if (Damage != 0)
			{
				damage = Convert.ToInt32(Math.Round(Damage * ((100 - DamagePercentRandom + (DamagePercentRandom * ran * 2)) / 100)));
			}
			else if (ProportionDamage != 0)
			{
				if (shooterUnit.UnitType is IGetWeapon)
				{
					TWeapon weapon = ((IGetWeapon)shooterUnit.UnitType).GetWeapon(shooterUnit);
					// Only the weapon damage is rounded before scaling, and Convert.ToInt32 then
					// rounds the scaled value. Weapon damage 30 with no randomness and
					// ProportionDamage 50 gives 15. A shooter type that is not IGetWeapon leaves
					// damage at 0.
					damage =
						Convert.ToInt32(Math.Round(weapon.Damage * ((100 - DamagePercentRandom + (DamagePercentRandom * ran * 2)) / 100)) *
									 (ProportionDamage / 100));
				}
			}
			else
			{
				// Life-based damage ignores DamagePercentRandom and stays 0 when the target has no
				// life points. For example, current life 80 with ProportionLifeDamage 25 gives 20.
				if (THelperPV.HasPV(targetUnit))
				{
					if (ProportionLifeDamage != 0)
					{
						damage = (int)Math.Round((THelperPV.GetPV(targetUnit) * (ProportionLifeDamage * 0.01)));
					}
					else if (ProportionMaxLifeDamage != 0)
					{
						damage = (int)Math.Round((THelperPV.GetPVMax(targetUnit) * (ProportionMaxLifeDamage * 0.01)));
					}
				}
			}

			// With no source configured, the amount becomes -1. Because it is negated when passed
			// on, the target then gains one life point instead of losing any.
			if (damage == 0)
			{
				if (Damage > 0 || ProportionDamage != 0 || ProportionLifeDamage != 0 || ProportionMaxLifeDamage != 0)
					damage = 1; //Attack with 0 damage whould do nothing ! So it'll be dammage 1
				else
					damage = -1;
			}

			bool ret;

			int xpIfTargetKilled;
			// A dead or null shooter deals the damage with no owning people and earns no XP.
			if (shooterUnit != null && shooterUnit.Killed == false)
			{
				xpIfTargetKilled = targetUnit.UnitType.RetrieveXP(targetUnit);

				bool theSamePeople = targetUnit.People == shooterUnit.People;
				// Hitting a unit of the shooter's own people earns no XP. Damage above 1 is cut to
				// 1 unless the target is the shooter itself or a drain is set.
				if (theSamePeople)
				{
					//On attaque un membre de sa faction, on ne gagne pas de l'expérience en le tuant
					if (damage > 1 && targetUnit != shooterUnit && LifeDrainMultiplicatorPercent == 0 && ManaDrainMultiplicatorPercent == 0)
					{
						damage = 1;
					}

					xpIfTargetKilled = 0;
				}

				// The action's return value is this result from changing the target's life; the
				// drain calls below do not affect it.
				ret = THelperPV.AddOrRemovePV(targetUnit, -damage, shooterUnit.People, true);
			}
			else
			{
				ret = THelperPV.AddOrRemovePV(targetUnit, -damage, null, true);
				xpIfTargetKilled = 0;
			}

			if (targetUnit.Killed && shooterUnit != null && shooterUnit.Killed == false)
			{
				// Statistics are created on the first kill so that AddKilledUnit has a target. The
				// kill is then marked on the shooter, and XP is granted from the value read before
				// the damage was applied.
				if (shooterUnit.World.Statistics == null)
					shooterUnit.World.Statistics = new global::Common.World.TStatistics();
				shooterUnit.World.Statistics.AddKilledUnit(shooterUnit.People, targetUnit.UnitType);
				shooterUnit.UnitType.SetFreeValue(shooterUnit, new TFreeValueEnemyKilled());
				TCommandDamage.AddXPIfTargetKilled_IFP(shooterUnit, xpIfTargetKilled, targetUnit);
			}

			//drain stuff
			if (damage > 0
				&& shooterUnit != null && shooterUnit.Killed == false
				&& targetUnit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier)
			{
				// Drain is a percentage of the final damage, truncated toward zero:
				// LifeDrainMultiplicatorPercent 50 with 15 damage gives (int)7.5 = 7 life. It runs
				// only for positive damage, a live shooter and a soldier target.
				if (LifeDrainMultiplicatorPercent > 0 && THelperPV.HasPV(shooterUnit))
				{
					int life = (int)(0.01 * LifeDrainMultiplicatorPercent * damage);
					THelperPV.AddOrRemovePV(shooterUnit, life, null, false);
				}

				if (ManaDrainMultiplicatorPercent > 0 && THelperMana.HasMana(shooterUnit))
				{
					int mana = (int)(0.01 * ManaDrainMultiplicatorPercent * damage);
					THelperMana.AddOrRemoveMana(shooterUnit, mana);
				}
			}

			return ret;
		}

		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
		{
			//qté pv à enlever

			var image = new TInterfaceBuilderImage();
			image.Width = 20;
			image.Height = 20;

			var texte = new TInterfaceBuilderNotTranslatedText();
			texte.IsVerdana = true;

			if (Damage != 0)
			{
				image.Image = TConst.GetSingleton().Image.Unit.DamageIcon;

				if (DamagePercentRandom != 0)
				{
					// The shown range is the random factor's bounds, truncated, so Damage 100 with
					// DamagePercentRandom 20 reads "Damage 80~120".
					texte.Text = getI18NValue.GetI18NValue(true, "Damage {0}~{1}", (int)(Damage * (100 - DamagePercentRandom) / 100), (int)(Damage * (100 + DamagePercentRandom) / 100));
				}
				else
				{
					texte.Text = getI18NValue.GetI18NValue(true, "Damage {0}", (int)Damage);
				}
			}
			else if (ProportionDamage != 0)
			{
				image.Image = TConst.GetSingleton().Image.Unit.DamageIcon;

				if (DamagePercentRandom != 0)
				{
					texte.Text = getI18NValue.GetI18NValue(true, "Damage {0}%~{1}%", (int)(ProportionDamage * (100 - DamagePercentRandom) / 100), (int)(ProportionDamage * (100 + DamagePercentRandom) / 100));
				}
				else
				{
					texte.Text = getI18NValue.GetI18NValue(true, "Damage {0}%", (int)ProportionDamage);
				}
			}
			else
			{
				image.Image = TConst.GetSingleton().Image.Unit.PVIcon;

				if (DamagePercentRandom != 0)
				{
					texte.Text = getI18NValue.GetI18NValue(true, "Life -{0}%~-{1}%", (int)(ProportionLifeDamage * (100 - DamagePercentRandom) / 100), (int)(ProportionLifeDamage * (100 + DamagePercentRandom) / 100));
				}
				else
				{
					if (ProportionLifeDamage != 0)
					{
						texte.Text = getI18NValue.GetI18NValue(true, "Life -{0}%", (int)ProportionLifeDamage);
					}
					else
					{
						texte.Text = getI18NValue.GetI18NValue(true, "Life -{0}%", (int)ProportionMaxLifeDamage);
					}
				}
			}

			TInterfaceBuilder returnValue = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image, texte);
			
			// Each drain setting adds its own icon-and-text row under the damage line, with life
			// drain first.
			if (LifeDrainMultiplicatorPercent > 0)
			{
				var texte2 = new TInterfaceBuilderNotTranslatedText();
				texte2.IsVerdana = true;
				texte2.Text = getI18NValue.GetI18NValue(true, "Life Drain {0}%", LifeDrainMultiplicatorPercent);

				var image2 = new TInterfaceBuilderImage();
				image2.Image = TConst.GetSingleton().Image.Unit.LifeDrainIcon;
				image2.Width = 20;
				image2.Height = 20;

				TInterfaceBuilder gridX = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image2, texte2);

				returnValue = TInterfaceBuilderGrid.EncapsulateInAGridVertical(returnValue, gridX);
			}
			if (ManaDrainMultiplicatorPercent > 0)
			{
				var texte2 = new TInterfaceBuilderNotTranslatedText();
				texte2.IsVerdana = true;
				texte2.Text = getI18NValue.GetI18NValue(true, "Mana Drain {0}%", ManaDrainMultiplicatorPercent);

				var image2 = new TInterfaceBuilderImage();
				image2.Image = TConst.GetSingleton().Image.Unit.ManaDrainIcon;
				image2.Width = 20;
				image2.Height = 20;

				TInterfaceBuilder gridX = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(image2, texte2);

				returnValue = TInterfaceBuilderGrid.EncapsulateInAGridVertical(returnValue, gridX);
			}

			return returnValue;
		}

		/// <summary>
		/// Always false, so this action is never skipped as useless.
		/// </summary>
		public override bool IsUseless(TUnit targetUnit)
		{
			return false;
		}
	}
}
