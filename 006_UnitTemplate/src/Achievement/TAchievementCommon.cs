using Common.Avatar;
using Common.ODX;
using Common.Unit;
using Message.User;

namespace UnitTemplate.Achievement
{
    /// <summary>
    /// This class provides some util methods for Achievement implementation
    /// </summary>
    public abstract class TAchievementCommon : TAchievement
    {
        /**
         * Constructor of <c>TAchievementCommon</c>
         */
        public TAchievementCommon()
        {
        }

        /// <summary>
        /// Return +1 common behavior
        /// </summary>
        /// <param name="userAchievement"></param>
        /// <returns></returns>
        protected bool ReturnCommonPlusOne(TUserAchievement userAchievement)
        {
            // Counts one occurrence of the event. The result is whether the new total reaches the
            // target, not whether this call changed it.
            return ReturnCommonPlusN(userAchievement, 1);
        }

        /// <summary>
        /// Return +n common behavior
        /// </summary>
        /// <param name="userAchievement"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        protected bool ReturnCommonPlusN(TUserAchievement userAchievement, int quantity)
        {
            // add quantity
            userAchievement.Done = userAchievement.Done + quantity;

            // send to the player his progress
            TMessageSendAchievementValueAsync messageSendAchievementValueAsync = new TMessageSendAchievementValueAsync();
            // set params
            messageSendAchievementValueAsync.IdAchievement = this.Id;
            // Tells the client whether Value is a running increment or a best-so-far value, so it
            // can either add it or keep the larger one.
            messageSendAchievementValueAsync.IsMax = this.IsMax();
            // The message carries the increment, not the new total held in Done.
            messageSendAchievementValueAsync.Value = quantity;
            messageSendAchievementValueAsync.DailyIndiceOrMinusOne = this.DailyIndiceOrMinusOne;
            messageSendAchievementValueAsync.Year = this.Year;
            messageSendAchievementValueAsync.Day = this.Day;
            // send the message
            global::Common.Protocol.TMessageSender.GetSingleton().FireMessageAsync(messageSendAchievementValueAsync);

            // check if completed
            double proportionDone;
            // Only the completion flag is used here, so the proportion and target outputs are
            // discarded.
            int toDo;
            // Returns true on every call once the target is reached, including calls after the
            // first completion.
            if (this.IsCompleted(userAchievement.Done, out proportionDone, out toDo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Return max common behavior
        /// </summary>
        /// <param name="userAchievement"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected bool ReturnCommonMax(TUserAchievement userAchievement, int value)
        {
            // check is max
            if (value > userAchievement.Done)
            {
                // put the value
                userAchievement.Done = value;
            }

            // send to the player his progress
            TMessageSendAchievementValueAsync messageSendAchievementValueAsync = new TMessageSendAchievementValueAsync();
            // set params
            messageSendAchievementValueAsync.IdAchievement = this.Id;
            // For max-type achievements this flag lets the client keep the best value instead of
            // summing it.
            messageSendAchievementValueAsync.IsMax = this.IsMax();
            // The raw value is sent even when it is below the stored best, which stays unchanged.
            messageSendAchievementValueAsync.Value = value;
            messageSendAchievementValueAsync.DailyIndiceOrMinusOne = this.DailyIndiceOrMinusOne;
            messageSendAchievementValueAsync.Year = this.Year;
            messageSendAchievementValueAsync.Day = this.Day;
            // send the message
            global::Common.Protocol.TMessageSender.GetSingleton().FireMessageAsync(messageSendAchievementValueAsync);

            // check if completed
            double proportionDone;
            int toDo;
            // Completion is judged on the stored best, so a lower value still reports true once
            // the target has been reached.
            if (this.IsCompleted(userAchievement.Done, out proportionDone, out toDo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calculate done/todo using constraint.
        /// -If todo is not properly positioned then 0 is returned.
        /// -Strict min/max verification is done. (Ie if done is not between 0-todo, then it's adapted)
        /// </summary>
        /// <param name="done">done</param>
        /// <param name="todo">todo</param>
        /// <returns>done/todo with strict min/max verification</returns>
        protected double CalculateProportionDone(int done, int todo)
        {
            // A zero or negative target would divide by zero or flip the sign, so it yields 0.
            if (todo > 0)
            {
                double toret = (double)done / (double)todo;
                // A negative done, possible only if negative quantities were added, is shown as 0.
                if (toret < 0)
                {
                    toret = 0;
                }
                if (toret > 1)
                {
                    toret = 1;
                }
                return toret;
            }

            return 0;
        }

    }
}
