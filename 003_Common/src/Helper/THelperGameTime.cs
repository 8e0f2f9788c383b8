///---------------------------------------------------------------------------------------------------
// file:		Helper\THelperGameTime.cs
//
// summary:	Implements the helper game time class
///---------------------------------------------------------------------------------------------------

using System;

namespace Common.Helper
{
    /// <summary>   A helper game time. </summary>
    public class THelperGameTime
    {
        /// <summary>   Converts the gametTime in seconds (like called by TWorld.GameTime) to a string. Display it in form of hh:mm:ss </summary>
        /// <param name="gameTimeInSeconds">    The game time in seconds. </param>
        /// <param name="keepHours">        Keep hours in the output or remove them.</param>
        /// <param name="keepMilliseconds"> Keep hundredths of a second in the output or remove them.</param>
        /// <returns>   hh:mm:ss. </returns>
        public static string ConvertGameTimeToString(double gameTimeInSeconds, bool keepHours = true, bool keepMilliseconds = true)
        {
            var gameTime = TimeSpan.FromSeconds(gameTimeInSeconds);

            if (keepHours)
            {
                if(keepMilliseconds == true)
                {
                    // add 2 chars for millisec format
                    return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}",
                             gameTime.Hours,
                             gameTime.Minutes,
                             gameTime.Seconds,
                             gameTime.Milliseconds / 10);
                }
                return string.Format("{0:D2}:{1:D2}:{2:D2}",
                             gameTime.Hours,
                             gameTime.Minutes,
                             gameTime.Seconds);
            }

            // Without hours the output is mm:ss:hh, the final field again being hundredths, so
            // 61.5 s gives 01:01:50.
            if(keepMilliseconds == true)
            {
                return string.Format("{0:D2}:{1:D2}:{2:D2}",
                             gameTime.Minutes,
                             gameTime.Seconds,
                             gameTime.Milliseconds / 10);
            }

            return string.Format("{0:D2}:{1:D2}",
                                  gameTime.Minutes,
                                  gameTime.Seconds);
        }
    }
}
