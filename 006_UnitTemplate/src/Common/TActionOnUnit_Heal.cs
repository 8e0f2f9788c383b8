/*
 * Heals a target unit by a flat amount or a percentage of its maximum life, with optional
 * randomness. It can also heal teammates within a splash radius. IsUseless reports the action as
 * worthwhile when the target, or with a radius a nearby teammate, is wounded. DoIt applies each
 * heal through THelperPV and returns true if any change succeeded. GetDoc renders the heal as an
 * icon and text.
 */
using System;

using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;

using Message.Ressource;

namespace UnitTemplate.Common
{
	[ODXDoc(Name = "Heal", Tip = "Heal target unit.")]
	public class TActionOnUnit_Heal : TActionOnUnit_OKForArtifact
	{
		[ODX]
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 10000, Tip = "Heal amount applied to unit.")]
		public double Heal;
		[ODX]
		[ODXConstraintIsIntBorne(Min = 0, Max = 100, Tip = "Heal percent amount applied to unit.")]
		public int HealPercent;
		[ODX]
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Ramdom heal in percent of given heal.")]
		public double HealPercentRandom;
		[ODX]
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 10, Tip = "Heal will be applied to all friend units near target within given radius.")]
		public double SplashRadius;
		[ODX]
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 10000, Tip = "Heal amount applied to friend unit.")]
		public double SplashHeal;
		[ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Ramdom splash heal in percent of given splash heal.")]
		[ODX]
		public double SplashHealPercentRandom;

		/// <summary>
		/// Exactly one of Heal and HealPercent must be set. A splash heal or its randomness needs a
		/// radius, and a radius needs a non-zero SplashHeal.
		/// </summary>
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk(out string error)
		{
			if (Heal != 0 && HealPercent != 0)
			{
				error = "Heal and HealPercent can't be defined together";
				return false;
			}
			if (Heal == 0 && HealPercent == 0)
			{
				error = "Heal or HealPercent must be defined";
				return false;
			}
			if (SplashRadius == 0)
			{
				if (SplashHeal > 0 || SplashHealPercentRandom > 0)
				{
					error = "SplashRadius is necessary to apply splash heal";
					return false;
				}
			}
			else
			{
				if (SplashHeal == 0)
				{
					error = "SplashHeal is necessary to apply splash heal";
					return false;
				}
			}

			error = null;
			return true;
		}

		public TActionOnUnit_Heal()
		{ }

		public TActionOnUnit_Heal(int healPercent)
		{
			HealPercent = healPercent;
		}

		public override bool IsUseless(TUnit targetUnit)
		{
			// A non-soldier target is never healed directly, so the action counts as useless for
			// it.
			if (targetUnit.UnitType.SelectionCategory() != EUnitTypeSelectionCategory.UnitSoldier)
				return true;

			// A wounded target makes the action useful regardless of any splash.
			if (THelperPV.GetPV(targetUnit) < THelperPV.GetPVMax(targetUnit))
				return false;

			//Si on fait le splash, on peut soigner
			if (SplashRadius > 0)
			{
				TListStruct10<TUnit> clist = new TListStruct10<TUnit>();
				// Candidates come from the unit grid's bounding box, and the target itself is
				// skipped. Each candidate must be alive, shootable and started, and within the
				// radius widened by its scaled unit radius. It must also be on the target's team
				// and wounded.
				targetUnit.World.UnitGrid.Select(new TBoundingBox2D(targetUnit.Position2D, SplashRadius), ref clist);
				for (int i = 0; i < clist.Count; i++)
				{
					TUnit unit = clist[i];

					if (unit == targetUnit)
						continue;

					if (unit.Killed == false
						&& (unit.UnitType.IsShootable && unit.Started))
						if (THelperGeom.Distance2D(targetUnit.Position2D, unit.Position2D) <= (SplashRadius + (unit.Scale * unit.UnitType.RetrieveRadius())))
							if (unit.People.IsTeamWith(targetUnit.People))
								if (THelperPV.GetPV(unit) < THelperPV.GetPVMax(unit))
									return false;
				}

				return true;
			}

			return true;
		}

		public override bool DoIt(TUnit shooterUnit, TUnit targetUnit)
		{
			double ran = RandomDoubleBetweenZeroAndOne();
			int healAmount;

			int pvMax;
			if (Heal > 0)
				healAmount = Convert.ToInt32(Math.Round(Heal * ((100 - HealPercentRandom + (HealPercentRandom * ran * 2)) / 100)));
			else
			{
				pvMax = THelperPV.GetPVMax(targetUnit);
				// HealPercent × pvMax is divided as integers before the random factor, so 25
				// percent of 90 gives 22, not 22.5.
				healAmount = Convert.ToInt32(Math.Round(((HealPercent * pvMax) / 100) * ((100 - HealPercentRandom + (HealPercentRandom * ran * 2)) / 100)));
			}

			// A zero result becomes 1 for flat heals and -1 for percentage heals.
			if (healAmount == 0)
			{
				if (Heal > 0)
					healAmount = 1;
				else
					healAmount = -1;//Do damage 1 if heal percent is positive
			}

			bool ret = false;
			// Only soldier targets are healed directly, but the splash below still runs for any
			// target.
			if (targetUnit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier)
				ret = THelperPV.AddOrRemovePV(targetUnit, healAmount, shooterUnit.People, true);

			if (SplashRadius > 0)
			{
				TListStruct10<TUnit> clist = new TListStruct10<TUnit>();
				targetUnit.World.UnitGrid.Select(new TBoundingBox2D(targetUnit.Position2D, SplashRadius), ref clist);
				for (int i = 0; i < clist.Count; i++)
				{
					TUnit unit = clist[i];

					if (unit == targetUnit)
						continue;

					if (unit.Killed == false
						&& (unit.UnitType.IsShootable && unit.Started)
						&& unit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier)
						if (THelperGeom.Distance2D(targetUnit.Position2D, unit.Position2D) <= (SplashRadius + (unit.Scale * unit.UnitType.RetrieveRadius())))
							if (unit.People.IsTeamWith(shooterUnit.People))
							{
								// Each splash unit gets its own random draw. Here a unit must be a
								// soldier and on the shooter's team rather than the target's.
								ran = RandomDoubleBetweenZeroAndOne();
								healAmount = Convert.ToInt32(Math.Round(SplashHeal * ((100 - SplashHealPercentRandom + (SplashHealPercentRandom * ran * 2)) / 100)));

								if (healAmount == 0)
								{
									if (Heal > 0)
										healAmount = 1;
									else
										healAmount = -1;//Do damage 1 if heal percent is positive
								}

								// The call comes before ||, so every splash unit is healed even
								// after ret is already true.
								ret = THelperPV.AddOrRemovePV(unit, healAmount, shooterUnit.People, true) || ret;
							}
				}
			}

			return ret;
		}

		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
		{
			var texte = new TInterfaceBuilderNotTranslatedText();

			if (Heal > 0)
			{
				if (HealPercentRandom != 0)
				{
					// The flat range is Heal ± round(HealPercentRandom × Heal / 100), so Heal 50
					// with 10 percent randomness reads "Heal 45~55".
					int r = Convert.ToInt32(Math.Round(HealPercentRandom * Heal / 100));
					texte.Text = getI18NValue.GetI18NValue(true, "Heal {0}~{1}", (int)(Heal - r), (int)(Heal + r));

				}
				else
				{
					texte.Text = getI18NValue.GetI18NValue(true, "Heal {0}", (int)Heal);
				}
			}
			else
			{
				if (HealPercentRandom != 0)
				{
					// The percentage range subtracts and adds HealPercentRandom directly from
					// HealPercent.
					texte.Text = getI18NValue.GetI18NValue(true, "Heal {0}~{1}%", (int)(HealPercent - HealPercentRandom), (int)(HealPercent + HealPercentRandom));
				}
				else
				{
					texte.Text = getI18NValue.GetI18NValue(true, "Heal {0}%", HealPercent);
				}
			}

			return TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(new TInterfaceBuilderImage() { Image = TConst.GetSingleton().Image.Unit.HealIcon, Width = 20, Height = 20 }, texte);
		}
	}
}
