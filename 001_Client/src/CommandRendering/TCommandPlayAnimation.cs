/*
 * Draws a mobile's sprite animation each time the scheduler wakes this command during the
 * rendering-animation phase. Two abstract bases share the drawing logic: one selects frames by
 * distance moved, falling back to a rest animation, and the other by elapsed time, ending
 * non-looping runs. Concrete subclasses build a TAnimationComputer in InitUserData.
 * OnTimerReturnWaitingTime reads it back as UserData, makes sure the mobile has an image leef,
 * picks a colour transform, pushes the frame and returns the seconds until the next wake-up.
 * Animation getter-getters are cached on the command instance, so every runtime started from the
 * same command reuses them.
 */
using System;
using Common;
using Common.World;
using Common.Geom;
using Common.ODX;
using Common.RealTime;
using Client.View;
using Common.CommandBase;
using Client.Particle;

namespace Client.CommandRendering
{
    /// <summary>
    /// Base for animations driven by movement: the ODX fields configure the rest timing and the
    /// distance per cycle, and subclasses provide the animation computer, the optional Unity3D key
    /// and the rotation mode.
    /// </summary>
    public abstract class TAbstractCommandPlayAnimationMove : TCommandWithTimer<TAnimationComputer>
    {
        /// <summary>
        /// Static switches shared by every instance of this base and read on every wake-up: one
        /// enables the orange highlight halo and the other the diamond halo for the avatar's
        /// current target.
        /// </summary>
        public static bool USE_HIGHLIGHT = true;
        public static bool USE_AVATAR_CURRENT_TARGET = true;

        /// <summary>
        /// Shared hidden transforms, one for normal mode and one built with argument 2 for arcade
        /// mode; they are used only for partly transparent units that get no halo.
        /// </summary>
        private static TColorTransformHidden m_ColorTransformHidden = new TColorTransformHidden();
        private static TColorTransformHidden m_ColorTransformHiddenArcade = new TColorTransformHidden(2);

        /// <summary>
        /// Green halo of width 5 given to a teammate avatar whose opacity is below 1; being public
        /// and static, replacing it changes every instance of this base.
        /// </summary>
        public static TColorTransform ColorTransformAvatarHidden = new TColorTransformHalo(TColor.Green, 5, true);

        /// <summary>
        /// Period of the rest animation, handed to CreateAnimationComputerTime by subclasses
        /// together with the random percentage and the looping flag.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositiveAttribute(Tip = "Time in seconds to play full animation.")]
        public double AnimPeriodRest;
        /// <summary>
        /// Random variation of the rest period, constrained to 0..80 percent by the ODX attribute.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleBorneAttribute(Min = 0, Max = 80, Tip = "Random percent variation.")]
        public double AnimPercentRandomRest;
        [ODXAttribute]
        [ODXConstraintIsBooleanAttribute(Tip = "Looping animation will restart when finished.")]
        public bool IsLoopingRest;
        /// <summary>
        /// Distance per full movement cycle, passed to CreateAnimationComputerMove.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositiveAttribute(Tip = "Distance done by unit to play full animation.")]
        public double AnimDistanceMove;
        /// <summary>
        /// Optional transform configured in ODX; it may be null. For opaque units it is kept, or
        /// combined with a halo, while for partly transparent units it is replaced outright.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOKAttribute(Tip = "Transform to apply to pixels.")]
        public TColorTransform ColorTransform;

        /// <summary>
        /// A non-null, non-empty key switches the whole draw to SetAnimation3D and skips 2D frame
        /// selection.
        /// </summary>
        protected abstract string Unity3DAnimationKeyOrNull { get; }
        /// <summary>
        /// Passed to ReplaceLeefWithLeefImage_IFN; the 8-direction subclasses return true and the
        /// single-animation ones return false.
        /// </summary>
        protected abstract bool DoNotRotate { get; }

        /// <summary>
        /// ODX constructor
        /// </summary>
        public TAbstractCommandPlayAnimationMove()
        {
        }

        /// <summary>
        /// Code-side constructor; ColorTransform stays null, so only halos or hidden transforms can
        /// apply.
        /// </summary>
        public TAbstractCommandPlayAnimationMove(bool isLoopingRest, double animPeriodRest, double animPercentRandomRest, double animDistanceMove)
        {
            this.IsLoopingRest = isLoopingRest;
            this.AnimPeriodRest = animPeriodRest;
            this.AnimPercentRandomRest = animPercentRandomRest;
            this.AnimDistanceMove = animDistanceMove;
        }

        #region implementation of TCommandWithTimer<Object>

        /// <summary>
        /// Runs in the world scheduler's rendering-animation phase.
        /// </summary>
        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter) { return contextGetter.World.Scheduler.PhaseRenderingAnim; }
        /// <summary>
        /// An infinite schedule interval: this base never calls Kill, so a movement animation keeps
        /// running for as long as the runtime is kept alive.
        /// </summary>
        public override TTimeInterval GetScheduleData() { return TTimeInterval.CreateInfinite(); }

        /// <summary>
        /// Precondition: the mobile's view must be a TView, or the as-cast yields null and the call
        /// on LeefFactory throws. The returned leef is whatever the factory left in LeefOrNull,
        /// cast to TLeefCommon, and callers dereference it without a check.
        /// </summary>
        protected TLeefCommon GetOrCreateLeefImage(TMobile mobile, bool doNotRotate)
        {
            TView view = mobile.ViewAsSuper as TView;
            view.LeefFactory.ReplaceLeefWithLeefImage_IFN(mobile, doNotRotate);
            TLeefCommon leef = mobile.LeefOrNull as TLeefCommon;
            return leef;
        }

        /// <summary>
        /// Returns the seconds to wait before the next call. It first registers the runtime with
        /// the leef on every call, then draws only if the leef is visible for the player, choosing
        /// between the 3D path, the plain-mobile path and the unit path with its colour-transform
        /// rules.
        /// </summary>
        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TAnimationComputer> runtimeCmdWithTimer)
        {
            TMobile mobile = contextGetter.Mobile;
            TLeefCommon leef = this.GetOrCreateLeefImage(mobile, this.DoNotRotate);
            leef.RegisterWakeUp_IFN(runtimeCmdWithTimer);

            // One UtcNow is read per call and used for all frame selection in this wake-up.
            DateTime now = DateTime.UtcNow;
            if (leef.IsVisibleForPlayer())
            {
                double waitForNextWakeupSec;
                TColorTransform colorTransform = this.ColorTransform;
                // 3D path: the animation is set by key and a fixed 0.0001 second wait is returned,
                // so the command is rescheduled almost at once.
                if (this.Unity3DAnimationKeyOrNull != null && this.Unity3DAnimationKeyOrNull != "")
                {
                    leef.SetAnimation3D(this.Unity3DAnimationKeyOrNull);
                    waitForNextWakeupSec = 0.0001;
                }
                else if (contextGetter.Unit == null)
                {

                    if (contextGetter.Mobile.People != null)
                        leef.SetImageFromAnimationKey(runtimeCmdWithTimer.UserData, now, mobile.MatrixLocalToWorld.ExtractTranslate(), mobile.MatrixLocalToWorld.ExtractRotateAsVector(), colorTransform, contextGetter.Mobile.People.Color, 1, 1, out waitForNextWakeupSec);
                    else
                        leef.SetImageFromAnimationKey(runtimeCmdWithTimer.UserData, now, mobile.MatrixLocalToWorld.ExtractTranslate(), mobile.MatrixLocalToWorld.ExtractRotateAsVector(), colorTransform, TColor.FromArgb(0, 0, 0, 0), 1, 1, out waitForNextWakeupSec);
                }
                else
                {
                    // Priority is fixed at 1 for units.
                    int priority = 1;

                    // Partly transparent units (opacity < 1) replace the configured transform
                    // outright. A teammate avatar gets the green halo, the current target gets a
                    // diamond halo, and anything else gets the hidden transform.
                    if (contextGetter.Unit.UnitClientData.Opacity < 1)
                    {
                        TColorTransformHidden hidden = TAbstractCommandPlayAnimationMove.m_ColorTransformHidden;
                        // Arcade worlds use the hidden transform built with argument 2.
                        if (contextGetter.Unit.World.IsArcadeMode)
                            hidden = TAbstractCommandPlayAnimationMove.m_ColorTransformHiddenArcade;

                        // The team test compares the local player's People
                        // (WorldClientData.People) with the unit's People.
                        if (contextGetter.Unit.World.WorldClientData.People.IsTeamWith(contextGetter.Unit.People))
                        {
                            if (contextGetter.Unit.UnitType.IsAvatar())
                            {
                                TMatrix2D matrix = mobile.MatrixLocalToWorld;
                                double scale = matrix.ExtractScale();
                                colorTransform = TAbstractCommandPlayAnimationMove.ColorTransformAvatarHidden;
                            }
                            else if (TAbstractCommandPlayAnimationMove.USE_AVATAR_CURRENT_TARGET &&
                                contextGetter.Unit == contextGetter.Unit.World.WorldClientData.AvatarCurrentTarget)
                            {
                                // Halo width is 10/scale truncated to int with a minimum of 1:
                                // scale 2 gives 5, and scale 20 gives 0.5, so the width becomes 1.
                                TMatrix2D matrix = mobile.MatrixLocalToWorld;
                                double scale = matrix.ExtractScale();
                                colorTransform = new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 10 / scale), true);
                            }
                            else
                            {
                                colorTransform = hidden;
                            }
                        }
                        else
                        {
                            // A non-team unit never gets the avatar halo: only the current target
                            // is distinguished, and everything else is hidden.
                            if (TAbstractCommandPlayAnimationMove.USE_AVATAR_CURRENT_TARGET &&
                                contextGetter.Unit == contextGetter.Unit.World.WorldClientData.AvatarCurrentTarget)
                            {
                                TMatrix2D matrix = mobile.MatrixLocalToWorld;
                                double scale = matrix.ExtractScale();
                                colorTransform = new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 10 / scale), true);
                            }
                            else
                            {
                                colorTransform = hidden;
                            }
                        }
                    }
                    else if (TAbstractCommandPlayAnimationMove.USE_AVATAR_CURRENT_TARGET &&
                        contextGetter.Unit == contextGetter.Unit.World.WorldClientData.AvatarCurrentTarget)
                    {
                        // For an opaque current target the diamond halo is 10/scale wide when used
                        // alone but 25/scale when added to a configured transform: at scale 2 that
                        // is 5 or 12 (12.5 truncated). A scale of 0 or less leaves the transform
                        // unchanged.
                        TMatrix2D matrix = mobile.MatrixLocalToWorld;
                        double scale = matrix.ExtractScale();
                        if (scale > 0)
                        {
                            if (colorTransform == null)
                            {
                                colorTransform = new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 10 / scale), false);
                            }
                            else
                            {
                                // The configured transform comes first in the list and the halo
                                // second.
                                colorTransform = new TColorTransformList(new TColorTransform[2] {
                                    colorTransform,
                                    new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 25 / scale), false),
                                });
                            }
                        }
                    }
                    else if (TAbstractCommandPlayAnimationMove.USE_HIGHLIGHT && contextGetter.Unit.UnitClientData.IsHighlighted)
                    {
                        // The highlight is checked only when the unit is not the current target,
                        // so the target halo wins. The orange width is 25/scale in both cases:
                        // scale 5 gives 5.
                        double scale = mobile.MatrixLocalToWorld.ExtractScale();
                        if (scale > 0)
                        {
                            if (colorTransform == null)
                            {
                                colorTransform = new TColorTransformHalo(TColor.Orange, (int)Math.Max(1, 25 / scale), false);

                            }
                            else
                            {
                                colorTransform = new TColorTransformList(new TColorTransform[2] {
                                    colorTransform,
                                    new TColorTransformHalo(TColor.Orange, (int)Math.Max(1, 25 / scale), false),
                                });
                            }
                        }
                    }

                    // The tint is the unit's People colour, which must be non-null here, and
                    // avatars are forced to green.
                    TColor tint = contextGetter.Unit.People.Color;
                    if (contextGetter.Unit.UnitType.IsAvatar())
                        tint = TColor.Green;

                    // Units are drawn at Unit.Position2D and Orientation2D rather than at the
                    // mobile matrix, and the unit's opacity is passed through.
                    leef.SetImageFromAnimationKey(runtimeCmdWithTimer.UserData, now,
                        contextGetter.Unit.Position2D, contextGetter.Unit.Orientation2D,
                        colorTransform,
                        tint,
                        priority, contextGetter.Unit.UnitClientData.Opacity,
                        out waitForNextWakeupSec);
                }
                // The wait comes from the frame selection in SetImageFromAnimationKey, or from the
                // fixed 3D value.
                return waitForNextWakeupSec;
            }
            return WAIT_INFINITE;
        }

        #endregion
    }

    /// <summary>
    /// Movement animation with one animation id for rest and one for move, drawn on a rotating
    /// leef.
    /// </summary>
    [ODXDoc(Name = "Play Animation on Movement", Tip = "Schedule an animation with movement done, on current Hook.")]
    public class TCommandPlayAnimationMove : TAbstractCommandPlayAnimationMove
    {
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int IdAnimationVerRest;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int IdAnimationVerMove;

        /// <summary>
        /// Built once per command instance by the first InitUserData and reused by all later
        /// runtimes; both are set together, so testing only the rest field is enough.
        /// </summary>
        private TSuper m_AnimationGetterGetterRest;
        private TSuper m_AnimationGetterGetterMove;

        /// <summary>
        /// ODX constructor
        /// </summary>
        public TCommandPlayAnimationMove()
        {
        }

        public TCommandPlayAnimationMove(bool isLoopingRest, double animPeriodRest, double animPercentRandomRest, double animDistanceMove)
            : base(isLoopingRest, animPeriodRest, animPercentRandomRest, animDistanceMove)
        {
        }

        #region implementation of TCommandWithTimer<Animation>
        /// <summary>
        /// Never uses the 3D path.
        /// </summary>
        protected override string Unity3DAnimationKeyOrNull { get { return null; } }
        /// <summary>
        /// Builds a fresh time-based rest computer for each runtime, seeded with a new random value
        /// between zero and one, then wraps it in a move computer that receives the rest computer
        /// as its last argument; the move computer is what is returned.
        /// </summary>
        public override TAnimationComputer InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TAnimationComputer> runtimeCmdWithTimer)
        {
            if (this.m_AnimationGetterGetterRest == null)
            {
                this.m_AnimationGetterGetterRest = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationGetterGetter(
                    this.IdAnimationVerRest);
                this.m_AnimationGetterGetterMove = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationGetterGetter(
                    this.IdAnimationVerMove);
            }
            TAnimationComputer computerRest = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationComputerTime(
                m_AnimationGetterGetterRest,
                AnimPeriodRest, AnimPercentRandomRest,
                TSuper.RandomDoubleBetweenZeroAndOne(),
                IsLoopingRest);
            TAnimationComputer computerMove = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationComputerMove(
                m_AnimationGetterGetterMove,
                AnimDistanceMove,
                computerRest);
            return computerMove;
        }
        /// <summary>
        /// Rotation is allowed: a single animation is turned to follow the unit's orientation.
        /// </summary>
        protected override bool DoNotRotate { get { return false; } }
        #endregion
    }

    /// <summary>
    /// Movement animation with eight rest and eight move animation ids, one per compass direction,
    /// drawn on a non-rotating leef.
    /// </summary>
    [ODXDoc(Name = "Play Animation on Movement", Tip = "Schedule an animation with movement done, on current Hook.")]
    public class TCommandPlayAnimationMove8Directions : TAbstractCommandPlayAnimationMove
    {
        /// <summary>
        /// Static switch for all instances of this class only; the time-based 8-direction class has
        /// its own USE_3D.
        /// </summary>
        public static bool USE_3D = false;

        /// <summary>
        /// The eight rest ids are handed to the factory in the order N, S, NW, SW, NE, SE, E, W.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestN;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestNW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestSW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestS;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestSE;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestE;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is not moving.")]
        public int AnimationRestNE;
        /// <summary>
        /// The eight move ids follow the same direction order as the rest ids when passed to the
        /// factory.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveN;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveNW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveSW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveS;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveSE;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveE;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play when unit is moving.")]
        public int AnimationMoveNE;
        /// <summary>
        /// Used only when USE_3D is true and the key is non-empty.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsStringAttribute(Tip = "Animation Key in Unity3D")]
        public String UnityKey;

        /// <summary>
        /// Cached per command instance, each with its own null check, so the rest and move getters
        /// can be built independently.
        /// </summary>
        private TSuper m_AnimationGetterGetterRest;
        private TSuper m_AnimationGetterGetterMove;

        /// <summary>
        /// ODX constructor
        /// </summary>
        public TCommandPlayAnimationMove8Directions()
        {
        }

        public TCommandPlayAnimationMove8Directions(bool isLoopingRest, double animPeriodRest, double animPercentRandomRest, double animDistanceMove)
            : base(isLoopingRest, animPeriodRest, animPercentRandomRest, animDistanceMove)
        {
        }

        #region implementation of TCommandWithTimer<Animation>
        /// <summary>
        /// Yields the key only when USE_3D is on and UnityKey is non-empty; otherwise null, which
        /// selects the 2D paths in the base.
        /// </summary>
        protected override string Unity3DAnimationKeyOrNull
        {
            get
            {
                if (USE_3D && this.UnityKey != null && this.UnityKey != "")
                {
                    return this.UnityKey;
                }
                return null;
            }
        }
        public override TAnimationComputer InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TAnimationComputer> runtimeCmdWithTimer)
        {
            if (this.m_AnimationGetterGetterRest == null)
            {
                // The argument order N, S, NW, SW, NE, SE, E, W differs from the field declaration
                // order and must match the factory's parameter order.
                this.m_AnimationGetterGetterRest = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationGetterGetter(
                    AnimationRestN,
                    AnimationRestS,
                    AnimationRestNW,
                    AnimationRestSW,
                    AnimationRestNE,
                    AnimationRestSE,
                    AnimationRestE,
                    AnimationRestW
                    );
            }
            // A new rest computer is made for every runtime, while the getter-getter is shared.
            TAnimationComputer computerRest = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationComputerTime(
                m_AnimationGetterGetterRest,
                AnimPeriodRest, AnimPercentRandomRest,
                TSuper.RandomDoubleBetweenZeroAndOne(),
                IsLoopingRest);

            if (this.m_AnimationGetterGetterMove == null)
            {

                this.m_AnimationGetterGetterMove = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationGetterGetter(
                    AnimationMoveN,
                    AnimationMoveS,
                    AnimationMoveNW,
                    AnimationMoveSW,
                    AnimationMoveNE,
                    AnimationMoveSE,
                    AnimationMoveE,
                    AnimationMoveW
                    );
            }
            // The move computer wraps this runtime's rest computer and is returned as the user
            // data.
            TAnimationComputer computerMove = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationComputerMove(
                this.m_AnimationGetterGetterMove,
                AnimDistanceMove,
                computerRest);


            // The image leef is already put in place at init, in non-rotating mode, before the
            // first timer call.
            TMobile mobile = contextGetter.Mobile;
            TLeefCommon leefImage = this.GetOrCreateLeefImage(mobile, this.DoNotRotate);

            return computerMove;
        }
        /// <summary>
        /// The leef is requested with rotation off, since this class supplies a separate animation
        /// for each direction.
        /// </summary>
        protected override bool DoNotRotate { get { return true; } }
        #endregion
    }


    /// <summary>
    /// Base for animations driven by time; a non-looping run ends once its computer reports it is
    /// finished. The drawing rules match the movement base, except that the no-unit path uses an
    /// overload without position or rotation.
    /// </summary>
    public abstract class TAbstractCommandPlayAnimationTime : TCommandWithTimer<TAnimationComputer>
    {
        /// <summary>
        /// Separate static switches and transforms from the movement base, so each base is toggled
        /// or replaced on its own.
        /// </summary>
        public static bool USE_HIGHLIGHT = true;
        public static bool USE_AVATAR_CURRENT_TARGET = true;
        private static TColorTransformHidden m_ColorTransformHidden = new TColorTransformHidden();
        private static TColorTransformHidden m_ColorTransformHiddenArcade = new TColorTransformHidden(2);
        public static TColorTransform ColorTransformAvatarHidden = new TColorTransformHalo(TColor.Green, 5, true);

        /// <summary>
        /// Nominal period in seconds, used both to build the computer and for the schedule
        /// interval.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositiveAttribute(Tip = "Time in seconds to play full animation.")]
        public double AnimPeriod;
        [ODXAttribute]
        [ODXConstraintIsDoubleBorneAttribute(Min = 0, Max = 80, Tip = "Random percent variation.")]
        public double AnimPercentRandom;
        [ODXAttribute]
        [ODXConstraintIsBooleanAttribute(Tip = "Looping animation will restart when finished.")]
        public bool IsLooping;
        [ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOKAttribute(Tip = "Transform to apply to pixels.")]
        public TColorTransform ColorTransform;

        /// <summary>
        /// A non-empty key selects SetAnimation3D instead of 2D frames.
        /// </summary>
        protected abstract string Unity3DAnimationKeyOrNull { get; }
        /// <summary>
        /// Forwarded to the leef factory when the image leef is created.
        /// </summary>
        protected abstract bool DoNotRotate { get; }

        /// <summary>
        /// ODX constructor
        /// </summary>
        public TAbstractCommandPlayAnimationTime()
        {
        }

        /// <summary>
        /// Code-side constructor; ColorTransform is left null.
        /// </summary>
        public TAbstractCommandPlayAnimationTime(bool isLooping, double animPeriod, double animPercentRandom)
        {
            this.IsLooping = isLooping;
            this.AnimPeriod = animPeriod;
            this.AnimPercentRandom = animPercentRandom;
        }

        #region implementation of TCommandWithTimer<Object>

        /// <summary>
        /// Runs in the rendering-animation phase like the movement base.
        /// </summary>
        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter) { return contextGetter.World.Scheduler.PhaseRenderingAnim; }
        /// <summary>
        /// Looping runs get an infinite interval; otherwise the interval spans the period minus to
        /// plus the random percentage. For example, period 2 with 25 percent gives 1.5 to 2.5
        /// seconds.
        /// </summary>
        public override TTimeInterval GetScheduleData() { return this.IsLooping ? TTimeInterval.CreateInfinite() : TTimeInterval.CreateInterval(this.AnimPeriod * 0.01 * (100 - AnimPercentRandom),
            this.AnimPeriod * 0.01 * (100 + this.AnimPercentRandom)); }

        /// <summary>
        /// Same precondition as in the movement base: the view must be a TView, and the result is
        /// the mobile's leef cast to TLeefCommon.
        /// </summary>
        protected TLeefCommon GetOrCreateLeefImage(TMobile mobile, bool doNotRotate)
        {
            TView view = mobile.ViewAsSuper as TView;
            view.LeefFactory.ReplaceLeefWithLeefImage_IFN(mobile, doNotRotate);
            TLeefCommon leef = mobile.LeefOrNull as TLeefCommon;
            return leef;
        }

        /// <summary>
        /// Same flow as the movement base, with one extra first step: a finished non-looping
        /// animation kills its runtime.
        /// </summary>
        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TAnimationComputer> runtimeCmdWithTimer)
        {
            TMobile mobile = contextGetter.Mobile;
            TLeefCommon leef = this.GetOrCreateLeefImage(mobile, this.DoNotRotate);
            leef.RegisterWakeUp_IFN(runtimeCmdWithTimer);

            DateTime now = DateTime.UtcNow;
            // This check runs before the visibility test, so an invisible non-looping animation
            // still ends on time; after Kill the method returns WAIT_INFINITE.
            if (!this.IsLooping && runtimeCmdWithTimer.UserData.IsFinished(now))
            {
                runtimeCmdWithTimer.Kill();
                return WAIT_INFINITE;
            }
            if (leef.IsVisibleForPlayer())
            {
                double waitForNextWakeupSec;
                TColorTransform colorTransform = this.ColorTransform;
                // 3D path: set by key, with an almost immediate next wake-up.
                if (this.Unity3DAnimationKeyOrNull != null && this.Unity3DAnimationKeyOrNull != "")
                {
                    leef.SetAnimation3D(this.Unity3DAnimationKeyOrNull);
                    waitForNextWakeupSec = 0.0001;
                } else if (contextGetter.Unit == null)
                {

                    // This overload takes no position or rotation, unlike the movement base's
                    // no-unit path. The tint falls back to transparent black when People is null.
                    if (contextGetter.Mobile.People != null)
                        leef.SetImageFromAnimationKey(runtimeCmdWithTimer.UserData, now, colorTransform, contextGetter.Mobile.People.Color, 1, 1, out waitForNextWakeupSec);
                    else
                        leef.SetImageFromAnimationKey(runtimeCmdWithTimer.UserData, now, colorTransform, TColor.FromArgb(0, 0, 0, 0), 1, 1, out waitForNextWakeupSec);
                }
                else
                {
                    int priority = 1;

                    // Partly transparent units get the teammate-avatar halo, the target halo or
                    // the hidden transform, replacing any configured transform.
                    if (contextGetter.Unit.UnitClientData.Opacity < 1)
                    {
                        TColorTransformHidden hidden = TAbstractCommandPlayAnimationTime.m_ColorTransformHidden;
                        if (contextGetter.Unit.World.IsArcadeMode)
                            hidden = TAbstractCommandPlayAnimationTime.m_ColorTransformHiddenArcade;

                        if (contextGetter.Unit.World.WorldClientData.People.IsTeamWith(contextGetter.Unit.People))
                        {
                            if (contextGetter.Unit.UnitType.IsAvatar())
                            {
                                TMatrix2D matrix = mobile.MatrixLocalToWorld;
                                double scale = matrix.ExtractScale();
                                colorTransform = TAbstractCommandPlayAnimationTime.ColorTransformAvatarHidden;
                            }
                            else if (TAbstractCommandPlayAnimationTime.USE_AVATAR_CURRENT_TARGET &&
                                contextGetter.Unit == contextGetter.Unit.World.WorldClientData.AvatarCurrentTarget)
                            {
                                TMatrix2D matrix = mobile.MatrixLocalToWorld;
                                double scale = matrix.ExtractScale();
                                // Width is 10/scale, at least 1: scale 4 gives 2 (2.5 truncated).
                                colorTransform = new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 10 / scale), true);
                            }
                            else
                            {
                                colorTransform = hidden;
                            }
                        }
                        else
                        {
                            if (TAbstractCommandPlayAnimationTime.USE_AVATAR_CURRENT_TARGET &&
                                contextGetter.Unit == contextGetter.Unit.World.WorldClientData.AvatarCurrentTarget)
                            {
                                TMatrix2D matrix = mobile.MatrixLocalToWorld;
                                double scale = matrix.ExtractScale();
                                colorTransform = new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 10 / scale), true);
                            }
                            else
                            {
                                colorTransform = hidden;
                            }
                        }
                    }
                    else if (TAbstractCommandPlayAnimationTime.USE_AVATAR_CURRENT_TARGET &&
                        contextGetter.Unit == contextGetter.Unit.World.WorldClientData.AvatarCurrentTarget)
                    {
                        // An opaque current target gets a diamond halo, 10/scale wide alone or
                        // 25/scale when combined; a scale of 0 or less skips it.
                        TMatrix2D matrix = mobile.MatrixLocalToWorld;
                        double scale = matrix.ExtractScale();
                        if (scale > 0)
                        {
                            if (colorTransform == null)
                            {
                                colorTransform = new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 10 / scale), false);
                            }
                            else
                            {
                                colorTransform = new TColorTransformList(new TColorTransform[2] {
                                    colorTransform,
                                    new TColorTransformHalo(TColor.Diamond, (int)Math.Max(1, 25 / scale), false),
                                });
                            }
                        }
                    }
                    else if (TAbstractCommandPlayAnimationTime.USE_HIGHLIGHT && contextGetter.Unit.UnitClientData.IsHighlighted)
                    {
                        // Orange highlight, applied only when the unit is not the current target.
                        double scale = mobile.MatrixLocalToWorld.ExtractScale();
                        if (scale > 0)
                        {
                            if (colorTransform == null)
                            {
                                colorTransform = new TColorTransformHalo(TColor.Orange, (int)Math.Max(1, 25 / scale), false);

                            }
                            else
                            {
                                colorTransform = new TColorTransformList(new TColorTransform[2] {
                                    colorTransform,
                                    new TColorTransformHalo(TColor.Orange, (int)Math.Max(1, 25 / scale), false),
                                });
                            }
                        }
                    }

                    // Uses the People colour, with avatars forced to green.
                    TColor tint = contextGetter.Unit.People.Color;
                    if (contextGetter.Unit.UnitType.IsAvatar())
                        tint = TColor.Green;

                    // Drawn at the unit's own position and orientation with its opacity.
                    leef.SetImageFromAnimationKey(runtimeCmdWithTimer.UserData, now,
                        contextGetter.Unit.Position2D, contextGetter.Unit.Orientation2D,
                        colorTransform,
                        tint,
                        priority, contextGetter.Unit.UnitClientData.Opacity,
                        out waitForNextWakeupSec);
                }
                return waitForNextWakeupSec;
            }
            return WAIT_INFINITE;
        }

        #endregion
    }

    /// <summary>
    /// Time-driven animation from a single animation id on a rotating leef.
    /// </summary>
    [ODXDoc(Name = "Play Animation on Time", Tip = "Schedule an animation with time, on current Hook.")]
    public class TCommandPlayAnimationTime : TAbstractCommandPlayAnimationTime
    {
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int IdAnimationVer;

        /// <summary>
        /// Cached per command instance after the first InitUserData.
        /// </summary>
        TSuper m_AnimationGetterGetter;

        /// <summary>
        /// ODX constructor
        /// </summary>
        public TCommandPlayAnimationTime()
        {
        }

        public TCommandPlayAnimationTime(bool isLooping, double animPeriod, double animPercentRandom)
            : base(isLooping, animPeriod, animPercentRandom)
        {
        }

        #region implementation of TCommandWithTimer<Animation>
        protected override string Unity3DAnimationKeyOrNull { get { return null; } }
        /// <summary>
        /// The getter-getter is built once, and each runtime then gets its own time computer with a
        /// fresh random value between zero and one.
        /// </summary>
        public override TAnimationComputer InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TAnimationComputer> runtimeCmdWithTimer)
        {
            if (this.m_AnimationGetterGetter == null)
            {
                this.m_AnimationGetterGetter = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationGetterGetter(
                    this.IdAnimationVer);
            }
            TAnimationComputer computer = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationComputerTime(
                this.m_AnimationGetterGetter,
                this.AnimPeriod, this.AnimPercentRandom,
                TSuper.RandomDoubleBetweenZeroAndOne(),
                this.IsLooping);
            return computer;
        }
        /// <summary>
        /// Rotation is allowed, so the single animation turns with the unit.
        /// </summary>
        protected override bool DoNotRotate { get { return false; } }
        #endregion
    }

    /// <summary>
    /// Time-driven animation with eight per-direction ids and an optional Unity3D key, on a
    /// non-rotating leef.
    /// </summary>
    [ODXDoc(Name = "Play Animation on Time 8 directions", Tip = "Schedule an animation with time, on current Hook.")]
    public class TCommandPlayAnimationTime8Directions : TAbstractCommandPlayAnimationTime
    {
        /// <summary>
        /// Static switch for this class's 3D path, independent of the movement class's switch.
        /// </summary>
        public static bool USE_3D = false;

        /// <summary>
        /// The eight ids are passed to the factory in the order N, S, NW, SW, NE, SE, E, W.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationN;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationNW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationSW;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationS;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationSE;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationE;
        [ODXAttribute]
        [ODXConstraintIsAnimationAttribute(Tip = "Animation to play.")]
        public int AnimationNE;
        /// <summary>
        /// Used only when USE_3D is on and the key is non-empty.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsStringAttribute(Tip = "Animation Key in Unity3D")]
        public String UnityKey;

        /// <summary>
        /// Built once from the eight ids and shared by all runtimes of this command.
        /// </summary>
        TSuper m_AnimationGetterGetter;

        /// <summary>
        /// ODX constructor
        /// </summary>
        public TCommandPlayAnimationTime8Directions()
        {
        }

        public TCommandPlayAnimationTime8Directions(bool isLooping, double animPeriod, double animPercentRandom)
            : base(isLooping, animPeriod, animPercentRandom)
        {
        }

        #region implementation of TCommandWithTimer<Animation>
        /// <summary>
        /// Null unless USE_3D is on and UnityKey is non-empty.
        /// </summary>
        protected override string Unity3DAnimationKeyOrNull
        {
            get
            {
                if (USE_3D && this.UnityKey != null && this.UnityKey != "")
                {
                    return this.UnityKey;
                }
                return null;
            }
        }
        /// <summary>
        /// Builds the shared eight-direction getter on the first call, then makes a per-runtime
        /// time computer and puts the non-rotating image leef in place before returning.
        /// </summary>
        public override TAnimationComputer InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TAnimationComputer> runtimeCmdWithTimer)
        {
            if (this.m_AnimationGetterGetter == null)
            {
                // The argument order must match the factory's parameters, not the declaration
                // order of the fields.
                this.m_AnimationGetterGetter = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationGetterGetter(
                    this.AnimationN,
                    this.AnimationS,
                    this.AnimationNW,
                    this.AnimationSW,
                    this.AnimationNE,
                    this.AnimationSE,
                    this.AnimationE,
                    this.AnimationW
                    );
            }
            TAnimationComputer computer = (contextGetter.Mobile.ViewAsSuper as TView).LeefFactory.CreateAnimationComputerTime(
                this.m_AnimationGetterGetter,
                this.AnimPeriod, this.AnimPercentRandom,
                TSuper.RandomDoubleBetweenZeroAndOne(),
                this.IsLooping);

            // Creates or replaces the image leef at init with rotation off.
            TMobile mobile = contextGetter.Mobile;
            TLeefCommon leefImage = this.GetOrCreateLeefImage(mobile, this.DoNotRotate);

            return computer;
        }
        /// <summary>
        /// Rotation is off because each direction has its own animation.
        /// </summary>
        protected override bool DoNotRotate { get { return true; } }
        #endregion
    }

}
