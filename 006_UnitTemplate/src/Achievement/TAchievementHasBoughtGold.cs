/*
 * Same pattern as the diamond achievement, for gold. OnGoldBought hands a target of 1 to
 * ReturnCommonMax, and IsCompleted reports done as soon as the count is above zero.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;

using Message.Ressource;

namespace UnitTemplate.Achievement
	{
	// ***************************************************************************
	[ODXDoc(Name = "Has bought Gold?", Tip = "Has bought Gold?.")]
	public class TAchievementHasBoughtGold : TAchievementCommon
		{
		public TAchievementHasBoughtGold() {}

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

		public override bool OnGoldBought(TUserAchievement userAchievement)
			{
			return ReturnCommonMax(userAchievement, 1);
			}

		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
			{
			return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Buy Gold"), true);
			}
		}
	}
