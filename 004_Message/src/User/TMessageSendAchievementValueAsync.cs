using Common.ODX;
using Common.Protocol;

namespace Message.User
{
	/// <summary>
	/// Asynchronous version of message TMessageSendAchievementValue.
	/// Instead of answering directly to a message, answer more at the beginning of the
	/// next scene through polling.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageSendAchievementValueAsync: TMessage
	{
		/// <summary>
		/// Achievement ID
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public int IdAchievement;

		/// <summary>
		/// If set to true, the value is considered as a MAX.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public bool IsMax;

		/// <summary>
		/// Value to add or max.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int Value;

		/// <summary>
		/// This is purely server side, do not fill in.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=false)]
		public int DailyIndiceOrMinusOne;

        /// <summary>
        /// Same as described in TDaily, see there for details.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int Year;

        /// <summary>
        /// Same as described in TDaily, see there for details.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int Day;

		/// <summary>
		/// Merges two queued updates for the same achievement, daily index, Year and Day into one.
		/// </summary>
		public override bool CanBeMergedWith(TMessage message, out TMessage mergedMessage)
		{
			// Stays null whenever the messages cannot merge.
			mergedMessage=null;
			// All four keys must match; a different Year or Day keeps the updates apart.
			bool result= ( message is TMessageSendAchievementValueAsync
					&& (message as TMessageSendAchievementValueAsync).IdAchievement==this.IdAchievement
					&& (message as TMessageSendAchievementValueAsync).DailyIndiceOrMinusOne==this.DailyIndiceOrMinusOne
                    && (message as TMessageSendAchievementValueAsync).Year == this.Year
                    && (message as TMessageSendAchievementValueAsync).Day == this.Day);

			// False leaves both messages unmerged.
			if (result)
			{
				// For a max update the message holding the larger value is kept.
				if (IsMax)
				{
					// Reuses whichever message instance holds the larger value as the merged result.
					mergedMessage=(message as TMessageSendAchievementValueAsync).Value>=this.Value ? message : this;
				}
				else
				{
					// Additive updates produce a fresh message summing both values.
					var gen=new TMessageSendAchievementValueAsync();
					gen.IdAchievement=this.IdAchievement;
					gen.IsMax=false;
					// Example: values 3 and 4 merge into 7; the int sum can overflow with no
					// check.
					gen.Value=(message as TMessageSendAchievementValueAsync).Value + this.Value;
					gen.DailyIndiceOrMinusOne=(message as TMessageSendAchievementValueAsync).DailyIndiceOrMinusOne;
                    gen.Year = (message as TMessageSendAchievementValueAsync).Year;
                    gen.Day = (message as TMessageSendAchievementValueAsync).Day;
					mergedMessage=gen;
				}
			}
			// Tells the caller whether mergedMessage is usable.
			return result;
		}
	}
}
