/*
 * Adds or removes mana on a target, either as a fixed amount or as a percentage of the target's
 * maximum; negative values drain it. IsUseless compares current mana with its bounds. DoIt applies
 * the change through THelperMana, and only when the target has mana. GetDoc shows the translated
 * mana name with the signed amount.
 */
using Common.Avatar;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;

using Message.Ressource;

namespace UnitTemplate.Common
{
	[ODXDoc(Name = "Mana", Tip = "Give Mana to target unit.")]
	public class TActionOnUnit_Mana : TActionOnUnit_OKForArtifact
	{
		[ODX]
		[ODXConstraintIsIntBorne(Min = -10000, Max = 10000, Tip = "Mana amount to give to unit.")]
		public int Mana;
		[ODXConstraintIsIntBorne(Min = -100, Max = 100, Tip = "Mana percent amount to give to unit.")]
		[ODX]
		public int ManaPercent;

		/// <summary>
		/// Exactly one of Mana and ManaPercent must be non-zero, and either may be negative.
		/// </summary>
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk(out string error)
		{
			if (Mana != 0 && ManaPercent != 0)
			{
				error = "Mana and ManaPercent can't be defined together";
				return false;
			}
			if (Mana == 0 && ManaPercent == 0)
			{
				error = "Mana or ManaPercent must be defined";
				return false;
			}

			error = null;
			return true;
		}

		public TActionOnUnit_Mana()
		{ }

		public override bool IsUseless(TUnit targetUnit)
		{
			// A gain is useless once mana is at its maximum, and a drain is useless once mana is 0
			// or less.
			if (Mana > 0 || ManaPercent > 0)
			{
				if (THelperMana.GetMana(targetUnit) < THelperMana.GetManaMax(targetUnit))
					return false;
				return true;
			}

			if (THelperMana.GetMana(targetUnit) > 0)
				return false;
			return true;
		}

		public override bool DoIt(TUnit shooterUnit, TUnit targetUnit)
		{
			if (THelperMana.HasMana(targetUnit))
			{
				if (Mana != 0)
				{
					return THelperMana.AddOrRemoveMana(targetUnit, Mana);
				}
				else
				{
					int manaMax = THelperMana.GetManaMax(targetUnit);
					// Integer division truncates toward zero, so 33 percent of 10 gives 3 and -30
					// percent of 50 gives -15.
					int manaReal = (ManaPercent * manaMax) / 100;
					return THelperMana.AddOrRemoveMana(targetUnit, manaReal);
				}
			}
			return false;
		}

		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
		{
			TInterfaceBuilderNotTranslatedText texte;
			// Only positive values get a "+" prefix, since negative values already print their own
			// minus sign.
			if (Mana > 0)
			{
				texte = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0} +{1}", getI18NValue.GetI18NValue(true, getI18NValue.GetCurrentAvatarStaticInfoOrNull().ManaName), Mana),true);
			}
			else if (Mana < 0)
			{
				texte = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0} {1}", getI18NValue.GetI18NValue(true, getI18NValue.GetCurrentAvatarStaticInfoOrNull().ManaName), Mana),true);
			}
			else
			{
				if (ManaPercent > 0)
				{
					texte = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0} +{1}%", getI18NValue.GetI18NValue(true, getI18NValue.GetCurrentAvatarStaticInfoOrNull().ManaName), ManaPercent),true);
				}
				else
				{
					texte = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "{0} {1}%", getI18NValue.GetI18NValue(true, getI18NValue.GetCurrentAvatarStaticInfoOrNull().ManaName), ManaPercent),true);
				}
			}

			return TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(new TInterfaceBuilderImage() { Image = TConst.GetSingleton().Image.Unit.ManaIcon, Width = 20, Height = 20 }, texte);
		}
	}
}
