/*
 * Abstract base for objects that say when an animation is finished and fill the image indices for
 * a 2D orientation, plus an integer cache key for that list; it keeps the object passed at
 * construction for subclasses.
 */
using System;
using Common;
using Common.Generic;
using Common.Geom;

namespace Client.View
{
    public abstract class TAnimationComputer : TKillable
    {
        protected readonly TSuper AnimationGetterGetter;
        public TAnimationComputer(TSuper animationGetterGetter)
        {
            AnimationGetterGetter = animationGetterGetter;
        }
        public abstract bool IsFinished(DateTime now);
        public abstract int RetrieveImageListCacheKey(TVector2D orientation2D);
        public abstract void RetrieveImageList(TVector2D orientation2D,TList<int> imageListToFill);
        protected override void OnKilled()
        {
            base.OnKilled();
        }
    }
}
