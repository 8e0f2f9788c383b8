/*
 * Advances an animation by distance travelled rather than by time. Each call measures how far the
 * position moved since the previous call, turns that into a fraction of one animation cycle, and
 * takes the frame for that fraction from the getter matching the orientation. When the mobile has
 * not moved, the frame comes from the fallback time-based computer instead. This computer never
 * reports itself finished and always asks to be polled again after the minimum delay.
 */
using System;
using Client.Loader;
using Client.Particle;
using Common;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Message;
using Message.Animation;

namespace Client.View
{
    public class TAnimationComputerMove<T> : TAnimationComputer
    {
        /// <summary>
        /// m_Distance is the distance that plays one full cycle; m_CycleDone accumulates the cycles
        /// played so far, including the whole ones.
        /// </summary>
        double m_Distance;
        double m_CycleDone;
        TVector2D m_PositionLastCall;
        TAnimationComputerTime<T> m_AnimationComputerTimeIfNoMove;

        public TAnimationComputerMove(TAbstractAnimationGetterGetter<T> animationGetterGetter, double distance, TAnimationComputerTime<T> animationComputerTimeIfNoMove)
            : base(animationGetterGetter)
        {
            m_Distance = distance;
            m_PositionLastCall = new TVector2D(0, 0);
            m_CycleDone = 0;
            m_AnimationComputerTimeIfNoMove = animationComputerTimeIfNoMove;
        }

        public T GetBitmapImage(DateTime utcTime, TVector2D position2D, TVector2D orientation2D, TColorTransform colorTransformOrNull, TColor peopleColor, int granularity, out double waitingTimeInSeconds)
        {
            TAnimationGetter<T> getter = (AnimationGetterGetter as TAbstractAnimationGetterGetter<T>).GetGetter(orientation2D);
            getter.TryInit_IFN(colorTransformOrNull, peopleColor);
            if (getter.AnimationData != null && getter.AnimationData.Keys.Count > 0)
            {
                double distance = 0;
                // A zero last position is treated as "no previous call", so the first call
                // measures no distance and uses the fallback.
                if (m_PositionLastCall.IsZero() == false)
                {
                    distance = THelperGeom.Distance2D(m_PositionLastCall, position2D);
                }
                m_PositionLastCall = position2D;

                if (distance == 0)
                {
                    T res1 = m_AnimationComputerTimeIfNoMove.GetBitmapImage(utcTime, position2D, orientation2D, colorTransformOrNull, peopleColor, granularity, out waitingTimeInSeconds);
                    // The fallback's own waiting time is replaced here, so a stationary mobile is
                    // re-checked almost immediately and switches back as soon as it moves.
                    waitingTimeInSeconds = 0.0001;
                    return res1;   //Yes !=0 because it could be negative !
                }

                // For example, with m_Distance 2, a move of 0.5 adds 0.25 cycles. At m_CycleDone
                // 1.25 the integer part 1 is odd, so a ping-pong animation plays backward at 0.75.
                m_CycleDone += distance / m_Distance;
                double cycleCountInteger = Math.Floor(m_CycleDone);
                double period = m_CycleDone - cycleCountInteger;

                if (getter.AnimationData.IsPingPong == true && cycleCountInteger % 2 == 1)
                {
                    period = 1 - period;
                }

                T res = getter.GetBitmapSourceFromKey(period, granularity);
                waitingTimeInSeconds = 0.0001;   //Yes !=0 because it could be negative !
                return res;
            }

            waitingTimeInSeconds = 0.0001;   //Yes !=0 because it could be negative !
            return default(T);
        }

        public override bool IsFinished(DateTime now)
        {
            // A distance-driven animation has no end of its own.
            return false;
        }

        public override void RetrieveImageList(TVector2D orientation2D, TList<int> imageListToFill)
        {
            TAnimationGetter<T> getter = (AnimationGetterGetter as TAbstractAnimationGetterGetter<T>).GetGetter(orientation2D);

            for (int i = 0; i < getter.AnimationData.MsgStructAnimationKeyList.Count; i++)
            {
                // Appends the image id of every key of the getter chosen for this orientation, in
                // key order.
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
