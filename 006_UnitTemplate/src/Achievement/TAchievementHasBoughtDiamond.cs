/*
 * Completes once any diamond purchase has been recorded. OnDiamondBought passes the user
 * achievement and a target of 1 to ReturnCommonMax from TAchievementCommon. IsCompleted treats any
 * positive count as done.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;

using Message.Ressource;

namespace UnitTemplate.Achievement
	{
	// ***************************************************************************
	[ODXDoc(Name = "Has bought Diamond?", Tip = "Has bought Diamond?.")]
	public class TAchievementHasBoughtDiamond : TAchievementCommon
		{
		public TAchievementHasBoughtDiamond() {}

		public override bool IsMax()
			{
			return true;
			}

		public override bool IsCompleted(int done, out double proportionDone, out int toDo)
			{
			toDo=1;
			if (done>0)
				{
				proportionDone=1.0;
				return true;
				}

			proportionDone=0.0;
			return false;
			}

		public override bool OnDiamondBought(TUserAchievement userAchievement)
			{
			return ReturnCommonMax(userAchievement, 1);
			}

		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
			{
			return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Buy Diamond"), true);
			}
		}
	}
