/*
 * Advances an animation by elapsed time. The fraction of the current cycle comes from the time
 * since construction divided by the (randomly stretched) period. That fraction is mapped to a
 * frame through the getter for the current orientation and returned together with the time until
 * the next key changes the frame. Looping animations repeat, and ping-pong ones alternate
 * direction every other cycle. One-shot animations stop on their last frame, or on their first
 * frame for ping-pong.
 */
using System;
using Client.Loader;
using Client.Particle;
using Common;
using Common.Geom;
using Message;
using Message.Animation;
using Common.Generic;
using System.Linq;

namespace Client.View
{
    public class TAnimationComputerTime<T> : TAnimationComputer
    {
        double m_Period;
        DateTime m_DateTimeLastStart;
        bool m_IsLoop;

        public TAnimationComputerTime(TAbstractAnimationGetterGetter<T> animationGetterGetter, double period, double percentRandom, double randomValue, bool isLoop)
            : base(animationGetterGetter)
        {
            // The period is scaled by up to percentRandom percent either way. For example, period
            // 2 with percentRandom 10 gives 1.8 for randomValue 0, 2 for 0.5, and 2.2 for 1.
            m_Period = period * ((100 - percentRandom + percentRandom * randomValue * 2) / 100);
            m_IsLoop = isLoop;
            // The start time is the construction time, and it is compared against the utcTime
            // passed to later calls.
            m_DateTimeLastStart = DateTime.UtcNow;
        }

        public override bool IsFinished(DateTime utcTime)
        {
            // Finished once more than one period has passed since the start.
            return (utcTime - m_DateTimeLastStart).TotalSeconds > m_Period;
        }

        public T GetBitmapImage(DateTime utcTime, TVector2D position2D, TVector2D orientation2D, TColorTransform colorTransformOrNull, TColor peopleColor, int granularity, out double waitingTimeInSeconds)
        {
            TAnimationGetter<T> getter = (AnimationGetterGetter as TAbstractAnimationGetterGetter<T>).GetGetter(orientation2D);
            getter.TryInit_IFN(colorTransformOrNull, peopleColor);
            if (getter.AnimationData != null && getter.AnimationData.Keys.Count > 0)
            {
                TimeSpan elapsed = utcTime - m_DateTimeLastStart;
                double cycleCountDone = elapsed.TotalSeconds / m_Period;

                double period;
                bool isPingPongFat = false;
                double cycleCountInteger;
                // When looping, the fractional part of the cycle count is the position. For
                // example, 3.3 cycles gives 0.3, or 0.7 played backward for ping-pong because 3 is
                // odd.
                if (m_IsLoop == true)
                {
                    cycleCountInteger = Math.Floor(cycleCountDone);
                    period = cycleCountDone - cycleCountInteger;
                    if (getter.AnimationData.IsPingPong == true && cycleCountInteger % 2 == 1)
                    {
                        period = 1 - period;
                        isPingPongFat = true;
                    }
                }
                else
                {
                    // A one-shot ping-pong plays forward over the first period, backward over the
                    // second, and then rests at fraction 0. A plain one-shot holds at 1.
                    if (getter.AnimationData.IsPingPong)
                    {
                        if (cycleCountDone > 2)
                        {
                            period = 0;
                        }
                        else if (cycleCountDone > 1)
                        {
                            period = 2 - cycleCountDone;
                            isPingPongFat = true;
                        }
                        else
                        {
                            period = cycleCountDone;
                        }

                    }
                    else if (cycleCountDone > 1)
                    {
                        period = 1;
                    }
                    else
                    {
                        period = cycleCountDone;
                    }

                }

                int keyIndex = 0;
                // keyIndex stops at the first key above period, or at Keys.Count when no key is
                // above it.
                for (; keyIndex < getter.AnimationData.Keys.Count && getter.AnimationData.Keys[keyIndex] <= period; keyIndex++) ;

                T res = getter.GetBitmapSourceFromKey(period, granularity);
                // Backward playback waits until period falls back to the previous key. For
                // example, with keys 0, 0.25, 0.5, 0.75 and period 0.6, the wait is 0.1 periods
                // going backward, or 0.15 periods until key 0.75 going forward.
                if (isPingPongFat)
                {
                    if (keyIndex == 0)
                    {
                        waitingTimeInSeconds = period * m_Period;
                    }
                    else
                    {
                        waitingTimeInSeconds = (period - getter.AnimationData.Keys[keyIndex - 1]) * m_Period;
                    }
                }
                else
                {
                    if (keyIndex >= getter.AnimationData.Keys.Count)
                    {
                        // Past the last key, the wait runs to the end of the cycle.
                        waitingTimeInSeconds = (1.0 - period) * m_Period;
                    }
                    else
                    {
                        waitingTimeInSeconds = (getter.AnimationData.Keys[keyIndex] - period) * m_Period;
                    }
                }

                if (waitingTimeInSeconds < 0.0001)  //Yes !=0 because it could be negative !
                {
                    waitingTimeInSeconds = 0.0001;
                }
                return res;
            }

            // With no animation data or no keys yet there is no frame; the caller retries after the minimum
            // delay.
            waitingTimeInSeconds = 0.0001;
            return default(T);
        }

        public override void RetrieveImageList(TVector2D orientation2D, TList<int> imageListToFill)
        {
            TAnimationGetter<T> getter = (AnimationGetterGetter as TAbstractAnimationGetterGetter<T>).GetGetter(orientation2D);

            for (int i = 0; i < getter.AnimationData.MsgStructAnimationKeyList.Count; i++)
            {
                imageListToFill.Add(getter.AnimationData.MsgStructAnimationKeyList[i].IdVer);
            }
        }

        public override int RetrieveImageListCacheKey(TVector2D orientation2D)
        {
            TAnimationGetter<T> getter = (AnimationGetterGetter as TAbstractAnimationGetterGetter<T>).GetGetter(orientation2D);

            return getter.AnimationData.IdAnimVer;
        }
    }
}
