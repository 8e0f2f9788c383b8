/*
 * Defines a charm type that adds a fixed percentage to a unit's critical damage, together with the
 * static lookup that sums that bonus over the charms a unit carries. Constructing any instance
 * installs that lookup as the damage command's critical-bonus callback. GetDoc renders the bonus
 * as an icon-and-text row.
 */
using Common.ODX;
using Common.Base;
using Common.Interface;

namespace UnitTemplate.Common
{
    [ODXDoc(Name="Critical Bonus Charm",Tip="Unit makes more critical shots.")]
	public class TCharmTypeCriticalShotBonus : TCharmTypeCommon
	{
		[ODX]
		[ODXConstraintIsIntBorneAttribute(Tip="Additional critical damage percent.",Min=-100,Max=100)]
		public int AddedPercentCritical;
		
		public TCharmTypeCriticalShotBonus()
			: base()
		{
			// The callback is static, so every construction overwrites the same shared slot with
			// the same method.
			global::Common.CommandIA.TCommandDamage.CriticalBonusFuncOrNull = GetCharmCriticalShotBonus;
		}
		
		/// <summary>
		/// Sums AddedPercentCritical over the unit's charms of this type, so two such charms of 10
		/// and 15 give 25. Charms of other types add nothing, and a null charm list yields 0.
		/// </summary>
		public static double GetCharmCriticalShotBonus(global::Common.Unit.TUnit unit)
		{
			if (unit.CharmListOrNull!=null)
			{
				double ret = 0;
				for(int ind=0;ind<unit.CharmListOrNull.Count;ind++)
				{
					global::Common.Unit.TCharm charm = unit.CharmListOrNull[ind];
					if (charm.CharmType is TCharmTypeCriticalShotBonus)
					{
						TCharmTypeCriticalShotBonus crit = charm.CharmType as TCharmTypeCriticalShotBonus;
						ret += crit.AddedPercentCritical;
					}
				}
				
				return ret;
			}
			return 0;
		}
		
		/// <summary>
		/// Places a 20x20 critical-damage icon beside the translated template 'Critical +{0}%'
		/// filled with the percent. If the base class supplies documentation, it is stacked below
		/// this row; otherwise the row alone is returned.
		/// </summary>
		public override global::Common.Interface.TInterfaceBuilder GetDoc(global::Common.Avatar.IGetI18NValue getI18NValue)
		{
			global::Common.Interface.TInterfaceBuilderImage img = new global::Common.Interface.TInterfaceBuilderImage();
			img.Image = Message.Ressource.TConst.GetSingleton().Image.Unit.CriticalDamageIcon;
			img.Width = 20;
			img.Height = 20;
			
			global::Common.Interface.TInterfaceBuilderNotTranslatedText txt = new global::Common.Interface.TInterfaceBuilderNotTranslatedText();
			txt.Text = getI18NValue.GetI18NValue(true, "Critical +{0}%",AddedPercentCritical.ToString("F0"));
			
			global::Common.Interface.TInterfaceBuilder grid = global::Common.Interface.TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(img,txt);
			
			global::Common.Interface.TInterfaceBuilder superGrid = base.GetDoc(getI18NValue);
			
			if (superGrid!=null)
				return global::Common.Interface.TInterfaceBuilderGrid.EncapsulateInAGridVertical(grid,superGrid);
			
			return grid;
		}
		
		public override bool IsUseless(global::Common.Unit.TUnit targetUnit)
		{
			return false;
		}
		
	}
}
