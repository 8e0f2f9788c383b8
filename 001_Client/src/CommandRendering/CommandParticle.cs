/*
 * Turns the current mobile into a particle emitter driven by a repeating timer. On the first tick,
 * the mobile's leef is swapped for a particle leef if needed, TCommandParticle_State records the
 * emitter position and creation time, and InitialNumber particles are spawned. Later ticks spawn
 * particles in proportion to elapsed time along the path the mobile travelled, capped by
 * MaximumNumber. Each tick then steps the particle system with Gravity. AddOneParticle draws each
 * particle's origin, life time, speed, angle, spin and growth from the configured ranges, and
 * killing the state queues the leef on the view for termination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.CommandBase;
using Common.World;
using Common.RealTime;
using Common.ODX;
using Common.Geom;
using Client.Particle;
using Client.View;

namespace Client.CommandRendering
{
	/// <summary>
	/// State for one runtime command, created by InitUserData. LastWorldPosition and
	/// LastParticleCreationGameTime carry the emitter position and creation time from one tick to
	/// the next.
	/// </summary>
	public class TCommandParticle_State : TKillable
	{
		public double LastParticleCreationGameTime;
		public TVector2D LastWorldPosition;
		public TCommandParticle CommandParticle;
		public TLeefCommon LeefParticle;

		protected override void OnKilled()
		{
			base.OnKilled();
			// LeefParticle is set only on the first tick, so a state killed before then queues
			// nothing; the gravity of the owning command is queued with the leef.
			if (LeefParticle != null)
				LeefParticle.View.LeefParticleListToTerminate.Add(new Common.Generic.TPair<TLeefCommon, TVector2D>(LeefParticle, CommandParticle.Gravity));
		}
	}

	[ODXDoc(Name = "Particle Generator", Tip = "Current hook behaves like a particle generator.")]
	public class TCommandParticle : TCommandWithTimer<TCommandParticle_State>
	{
		[ODXAttribute]
		[ODXConstraintIsVector2D(Tip = "Gravity to apply to particles.")]
		public TVector2D Gravity;

		[ODXAttribute]
		[ODXConstraintIsIntBorne(Tip = "Initial number of particles.", Min = 0, Max = 50)]
		public Int32 InitialNumber;

		[ODXAttribute]
		[ODXConstraintIsIntBorne(Tip = "Maximum number of living particles.", Min = 1, Max = 500)]
		public Int32 MaximumNumber;

		[ODXAttribute]
		[ODXConstraintIsIntStrictlyPositive(Tip = "Number of particle creation per second.")]
		public Int32 CreationPerSecond;

		[ODXAttribute]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Particle minimum life time.")]
		public double MinLifeTime;

		[ODXAttribute]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Particle maximum life time.")]
		public double MaxLifeTime;

		[ODXAttribute]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Particle random position in a circle.")]
		public double OriginPositionRadius;

		[ODXAttribute]
		[ODXConstraintIsVector2DBorne(Tip = "Particle random position in a rectangle.", MinX = 0.0, MinY = 0.0, MaxX = 10.0, MaxY = 10.0)]
		public TVector2D OriginPositionVector;

		[ODXAttribute]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Particle minimum initial speed.")]
		public double MinInitialSpeed;

		[ODXAttribute]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Particle maximum initial speed.")]
		public double MaxInitialSpeed;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Particle initial speed angle.", Min = -180.0, Max = 180.0)]
		public double InitialSpeedAngle;

		[ODXAttribute]
		[ODXConstraintIsVector2DBorne(Tip = "Speed vector starts from starting position to focal point.", MinX = -10.0, MinY = -10.0, MaxX = 10.0, MaxY = 10.0)]
		public TVector2D InitialSpeedFocalPoint;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip = "Reverse speed vector (speed vector starts from focal point to starting position).")]
		public Boolean InitialSpeedFocalPointIsReversed;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Particle initial speed angle random.", Min = -180.0, Max = 180.0)]
		public double RandomSpeedAngle;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Particle minimum initial angular speed, in degrees by second.", Min = -720.0, Max = 720.0)]
		public double MinInitialAngularSpeed;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Particle maximum initial angular speed, in degrees by second.", Min = -720.0, Max = 720.0)]
		public double MaxInitialAngularSpeed;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Minimum size increase per second.", Min = -10.0, Max = 10.0)]
		public double MinSizeIncreasePerSecond;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Maximum size increase per second.", Min = -10.0, Max = 10.0)]
		public double MaxSizeIncreasePerSecond;

		[ODXAttribute]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Particle type.")]
		public TParticleType ParticleType;

		[ODXAttribute]
		[ODXConstraintIsIntBorne(Min = 1, Max = 10, Tip = "Pixel granularity (1 = very precise but very low performances).")]
		public Int32 PixelGranularity;

		/// <summary>
		/// Checks rules that span several fields and returns the first failure in error. Each
		/// Min/Max pair must be ordered, and InitialNumber may not exceed MaximumNumber. A circular
		/// origin excludes the rectangle origin, and an explicit speed angle excludes both the
		/// focal point and its reversal.
		/// </summary>
		[ODXConstraintMethod]
		public Boolean IsConstraintMultiOk(out string error)
		{
			if (MinLifeTime > MaxLifeTime)
			{
				error = "MinLifeTime should be inferior to MaxLifeTime";
				return (false);
			}
			if (MinInitialSpeed > MaxInitialSpeed)
			{
				error = "MinInitialSpeed should be inferior to MaxInitialSpeed";
				return (false);
			}
			if (MinInitialAngularSpeed > MaxInitialAngularSpeed)
			{
				error = "MinInitialAngularSpeed should be inferior to MaxInitialAngularSpeed";
				return (false);
			}
			if (InitialNumber > MaximumNumber)
			{
				error = "InitialNumber should be inferior to MaximumNumber";
				return (false);
			}
			if (MinSizeIncreasePerSecond > MaxSizeIncreasePerSecond)
			{
				error = "MinSizeIncreasePerSecond should be inferior to MaxSizeIncreasePerSecond";
				return (false);
			}
			// The two origin modes are either/or, matching the branch in AddOneParticle that picks
			// the circle whenever the radius is positive.
			if (OriginPositionRadius != 0)
			{
				if ((OriginPositionVector.X != 0.0) || (OriginPositionVector.Y != 0.0))
				{
					error = "OriginPositionRadius is not compatible with OriginPositionVector";
					return (false);
				}
			}
			if (InitialSpeedAngle != 0.0)
			{
				if ((InitialSpeedFocalPoint.X != 0.0) || (InitialSpeedFocalPoint.Y != 0.0))
				{
					error = "InitialSpeedAngle is not compatible with InitialSpeedFocalPoint";
					return (false);
				}
			}
			// Reversal is only read in the focal-point branch of AddOneParticle, so it is rejected
			// together with an explicit angle.
			if ((InitialSpeedAngle != 0.0) && (InitialSpeedFocalPointIsReversed))
			{
				error = "InitialSpeedAngle is not compatible with InitialSpeedFocalPointIsReversed";
				return (false);
			}

			error = null;
			return (true);
		}

		public TCommandParticle()
			: base()
		{
		}

		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return (contextGetter.World.Scheduler.PhaseRenderingAnim);
		}

		public override TTimeInterval GetScheduleData()
		{
			return (TTimeInterval.CreateInfinite());
		}

		/// <summary>
		/// Asks the view's leef factory to swap in a particle leef if needed, then returns the
		/// mobile's current leef cast to TLeefCommon; the cast gives null if the leef is of another
		/// type.
		/// </summary>
		protected TLeefCommon GetOrCreateLeefParticle(TMobile mobile)
		{
			Client.View.TView view = mobile.ViewAsSuper as Client.View.TView;
			view.LeefFactory.ReplaceLeefWithLeefParticle_IFN(mobile, PixelGranularity);
			TLeefCommon leefParticle = mobile.LeefOrNull as TLeefCommon;
			return (leefParticle);
		}

		/// <summary>
		/// Spawns one particle around position. scaleVector is the mobile's world scale and
		/// stretches both the origin offset and the focal point.
		/// </summary>
		private void AddOneParticle(IContextGetter contextGetter, TVector2D position, TVector2D scaleVector)
		{
			TMobile mobile = contextGetter.Mobile;
			ILeefParticle leefParticle = GetOrCreateLeefParticle(mobile) as ILeefParticle;

			TVector2D originPosition;
			// In circle mode, the offset is a random unit direction scaled per axis, at a random
			// fraction of the radius. In rectangle mode, each axis is uniform in plus or minus
			// OriginPositionVector times the scale, so X = 2 with scale 1.5 gives offsets in [-3,
			// 3].
			if (OriginPositionRadius > 0.0)
			{
				TVector2D unitaryVector = TVector2D.RandomUnitary();
				TVector2D nonRotatedVector = unitaryVector.Scale(scaleVector);
				originPosition = nonRotatedVector.Multiply(RandomDoubleBetweenZeroAndOne() * OriginPositionRadius);
			}
			else
				originPosition = new TVector2D(RandomDoubleBetweenMinusOneAndOne() * OriginPositionVector.X * scaleVector.X, RandomDoubleBetweenMinusOneAndOne() * OriginPositionVector.Y * scaleVector.Y);
			position = position.Add(originPosition);
			// Uniform draw between Min and Max; for example MinLifeTime 1, MaxLifeTime 3 and a
			// draw of 0.25 give 1.5 seconds.
			double lifeTimeInSeconds = RandomDoubleBetweenZeroAndOne() * (MaxLifeTime - MinLifeTime) + MinLifeTime;
			double initialSpeed = RandomDoubleBetweenZeroAndOne() * (MaxInitialSpeed - MinInitialSpeed) + MinInitialSpeed;

			// The angle is in radians. Without a focal point it is InitialSpeedAngle plus a
			// uniform offset within plus or minus RandomSpeedAngle degrees, so 90 with 30 gives 60
			// to 120 degrees, then converted.
			double initialSpeedAngle;
			// With a non-zero focal point, the direction runs from the particle's origin offset
			// towards the scaled focal point, whose Y is negated first.
			if (!InitialSpeedFocalPoint.IsZero())
			{
				TVector2D realFocalPoint = new TVector2D(InitialSpeedFocalPoint.X * scaleVector.X, -InitialSpeedFocalPoint.Y * scaleVector.Y);
				TVector2D originToFocalPoint = realFocalPoint.Remove(originPosition);
				if (InitialSpeedFocalPointIsReversed)
					originToFocalPoint = originToFocalPoint.Inverse();
				// When the offset lies exactly on the focal point there is no direction. The value
				// 10000 then fails the < 9000 test below, so the particle is skipped.
				if (!originToFocalPoint.IsZero())
					initialSpeedAngle = originToFocalPoint.Angle();
				else
					initialSpeedAngle = 10000.0;
			}
			else
				initialSpeedAngle = (InitialSpeedAngle + RandomDoubleBetweenMinusOneAndOne() * RandomSpeedAngle) * Math.PI / 180.0;

			double initialSizeIncreasePerSecond = RandomDoubleBetweenZeroAndOne() * (MaxSizeIncreasePerSecond - MinSizeIncreasePerSecond) + MinSizeIncreasePerSecond;
			double initialAngularSpeedInDegrees = RandomDoubleBetweenZeroAndOne() * (MaxInitialAngularSpeed - MinInitialAngularSpeed) + MinInitialAngularSpeed;
			// Particles with zero life time or no direction are dropped, and nothing is added when
			// CreateParticule_IFP returns null.
			if ((initialSpeedAngle < 9000.0) && (lifeTimeInSeconds > 0))
			{
				TVector2D speed = (new TVector2D(initialSpeedAngle)).Multiply(initialSpeed);
				TParticle particle = ParticleType.CreateParticule_IFP(contextGetter.World.Scheduler.GameTimeInSeconds, (float)lifeTimeInSeconds, (float)initialSizeIncreasePerSecond, (TVector2D_F)position, (TVector2D_F)speed, (float)initialAngularSpeedInDegrees);
				if (particle != null)
					leefParticle.ParticleSystem.AddParticle(particle);
			}
		}

		/// <summary>
		/// Timer callback whose return value is the wait before the next call.
		/// </summary>
		public override double OnTimerReturnWaitingTime(Boolean isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandParticle_State> runtimeCmdWithTimer)
		{
			if ((TLeef.MASK & 1) != 0)
				return 1.0;

			TMobile mobile = contextGetter.Mobile;
			TLeefCommon leefParticle = GetOrCreateLeefParticle(mobile);
			leefParticle.RegisterWakeUp_IFN(runtimeCmdWithTimer);
			if (isFirstTimer)
			{
				// First tick: store the leef for OnKilled, start the creation clock now, and
				// record the mobile's local origin in world space as the emitter position.
				runtimeCmdWithTimer.UserData.LeefParticle = leefParticle;
				runtimeCmdWithTimer.UserData.LastParticleCreationGameTime = contextGetter.World.Scheduler.GameTimeInSeconds;
				runtimeCmdWithTimer.UserData.LastWorldPosition = mobile.MatrixLocalToWorld.Multiply(TVector2D.Zero);
				ParticleType.Init_IFN(mobile.ViewAsSuper as Client.View.TView);
				TVector2D scaleVector = mobile.MatrixLocalToWorld.ExtractScaleVector();
				// The initial burst lands at a single spot and is not checked against
				// MaximumNumber here; IsConstraintMultiOk keeps InitialNumber at or below
				// MaximumNumber.
				for (int i = 0; i < InitialNumber; i++)
					AddOneParticle(contextGetter, runtimeCmdWithTimer.UserData.LastWorldPosition, scaleVector);
			}
			else
			{
				ParticleType.Init_IFN(mobile.ViewAsSuper as Client.View.TView);
				// Time since the last creation, clamped to [0, 1] seconds, so a long pause yields
				// at most one second's worth of particles.
				double lastFrameIncrement = contextGetter.World.Scheduler.GameTimeInSeconds - runtimeCmdWithTimer.UserData.LastParticleCreationGameTime;
				if (lastFrameIncrement < 0)
					lastFrameIncrement = 0.0;
				if (lastFrameIncrement > 1.0)
					lastFrameIncrement = 1.0;

				// The count is truncated, so CreationPerSecond 30 with 0.05 s elapsed gives 1, and
				// 0.02 s gives 0. Because the creation time is not advanced when nothing is
				// created, the fraction carries over to the next tick.
				int initialNumber = (int)(CreationPerSecond * lastFrameIncrement);
				if (initialNumber > 0)
				{
					TVector2D startVector = runtimeCmdWithTimer.UserData.LastWorldPosition;
					TVector2D endVector = mobile.MatrixLocalToWorld.Multiply(TVector2D.Zero);
					TVector2D scaleVector = mobile.MatrixLocalToWorld.ExtractScaleVector();

					for (int i = 0; i < initialNumber; i++)
					{
						// Spreads new particles from the last position towards the current one at
						// i/n of the way, so a moving emitter leaves a trail. For example, n = 4
						// places them at 0, 0.25, 0.5 and 0.75 of the segment.
						TVector2D middleVector = endVector.Remove(startVector);
						TVector2D position = middleVector.Multiply(((double)i) / initialNumber).Add(startVector);
						if ((leefParticle as ILeefParticle).ParticleSystem.Count < MaximumNumber)
						{
							AddOneParticle(contextGetter, position, scaleVector);
							// The creation time only advances when a particle is added, so while
							// the cap is reached the elapsed time builds up to the 1-second clamp.
							runtimeCmdWithTimer.UserData.LastParticleCreationGameTime = contextGetter.World.Scheduler.GameTimeInSeconds;
						}
					}
					// The position advances even if the cap skipped every particle.
					runtimeCmdWithTimer.UserData.LastWorldPosition = endVector;
				}
			}
			(leefParticle as ILeefParticle).ParticleSystem.Run(contextGetter.World.Scheduler.GameTimeInSeconds, (TVector2D_F)Gravity);
			// The bounding box is recomputed after the particle system has stepped to the current
			// time, so it covers the moved particles.
			leefParticle.RecalcBoundingBox();

			// A visible emitter ticks again almost at once. An invisible one gets one randomized
			// 0.1 to 0.2 s delay after the first tick and otherwise returns WAIT_INFINITE.
			if (leefParticle.IsVisibleForPlayer())
				return (0.0001);

			if (isFirstTimer)
				return (0.1 + RandomDoubleBetweenZeroAndOne() * 0.1);

			return (WAIT_INFINITE);
		}

		/// <summary>
		/// Fresh state for each runtime command, linked back to this command so OnKilled can read
		/// Gravity.
		/// </summary>
		public override TCommandParticle_State InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandParticle_State> runtimeCmdWithTimer)
		{
			return (new TCommandParticle_State() { CommandParticle = this });
		}
	}
}
