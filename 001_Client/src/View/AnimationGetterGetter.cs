/*
 * Chooses which animation to play for a facing direction. It is the first link in the chain noted
 * below: a getter-getter maps a direction vector to a TAnimationGetter, which holds the
 * TAnimationData that animation computers read frames from. The one-direction form ignores the
 * vector and always returns its single getter. The eight-direction form divides the circle into
 * 45-degree sectors centred on the axes and diagonals, and returns the getter for the sector the
 * vector points into.
 */
using System;
using Client.Loader;
using Client.Particle;
using Common;
using Common.Geom;
using Message.Animation;

namespace Client.View
{
    //AnimationGetterGetter->AnimationGetter->AnimationData<-AnimationComputer

    public abstract class TAbstractAnimationGetterGetter<T> : TSuper
    {
        /// <summary>
        /// Implementations return the getter for the given facing; the animation computers pass the
        /// orientation they are drawing.
        /// </summary>
        public abstract TAnimationGetter<T> GetGetter(TVector2D direction);
    }

    public class TAnimationGetterGetterWithDirection1<T> : TAbstractAnimationGetterGetter<T>
    {
        TAnimationGetter<T> m_AnimationGetter;

        public TAnimationGetterGetterWithDirection1(TAnimationGetter<T> abstractAnimationGetter)
        {
            m_AnimationGetter = abstractAnimationGetter;
        }


        public override TAnimationGetter<T> GetGetter(TVector2D direction)
        {
            return m_AnimationGetter;
        }
    }

    public class TAnimationGetterGetterWithDirection8<T> : TAbstractAnimationGetterGetter<T>
    {
        TAnimationGetter<T> m_AnimationGetterN;
        TAnimationGetter<T> m_AnimationGetterS;
        TAnimationGetter<T> m_AnimationGetterNW;
        TAnimationGetter<T> m_AnimationGetterSW;
        TAnimationGetter<T> m_AnimationGetterNE;
        TAnimationGetter<T> m_AnimationGetterSE;
        TAnimationGetter<T> m_AnimationGetterE;
        TAnimationGetter<T> m_AnimationGetterW;

        /// <summary>
        /// Arguments are stored by compass name, so their order in the call decides which getter
        /// serves which sector.
        /// </summary>
        public TAnimationGetterGetterWithDirection8(TAnimationGetter<T> animationGetterN, TAnimationGetter<T> animationGetterS, TAnimationGetter<T> animationGetterNW, TAnimationGetter<T> animationGetterSW, TAnimationGetter<T> animationGetterNE, TAnimationGetter<T> animationGetterSE, TAnimationGetter<T> animationGetterE, TAnimationGetter<T> animationGetterW)
        {
            m_AnimationGetterN = animationGetterN;
            m_AnimationGetterS = animationGetterS;
            m_AnimationGetterW = animationGetterW;
            m_AnimationGetterE = animationGetterE;
            m_AnimationGetterNE = animationGetterNE;
            m_AnimationGetterNW = animationGetterNW;
            m_AnimationGetterSE = animationGetterSE;
            m_AnimationGetterSW = animationGetterSW;
        }

        public override TAnimationGetter<T> GetGetter(TVector2D direction)
        {
            // Normalising first lets the X component be compared directly with the cosines of the
            // sector boundary angles.
            direction = direction.Normalize();
            // cos(π/8) and cos(3π/8) mark the boundaries at ±22.5° and ±67.5° from the +X axis.
            // For example, normalised (0.707, 0.707) has X between the two values, and Y > 0 then
            // selects SE.
            double cosPiOver8 = 0.9238796;
            double cos3PiOver8 = 0.3826834;

            if (direction.X > cosPiOver8)
            {
                return m_AnimationGetterE;
            }
            else if (direction.X > cos3PiOver8)
            {
                // Positive Y yields the southern getters, so Y grows downward here, as in screen
                // coordinates. A value lying exactly on a boundary falls into the next sector
                // toward W, and Y == 0 selects the northern getter.
                if (direction.Y > 0)
                {
                    return m_AnimationGetterSE;
                }
                else
                {
                    return m_AnimationGetterNE;
                }
            }
            else if (direction.X > -cos3PiOver8)
            {
                if (direction.Y > 0)
                {
                    return m_AnimationGetterS;
                }
                else
                {
                    return m_AnimationGetterN;
                }
            }
            else if (direction.X > -cosPiOver8)
            {
                if (direction.Y > 0)
                {
                    return m_AnimationGetterSW;
                }
                else
                {
                    return m_AnimationGetterNW;
                }
            }
            else
            {
                return m_AnimationGetterW;
            }
        }
    }
}
