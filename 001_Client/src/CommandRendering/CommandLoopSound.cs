/*
 * Loops a sound for as long as the command lives. The command is never atomic, is scheduled as
 * infinite in the rendering-animation phase, and creates a runtime command. In Run, that runtime
 * command starts a looping sound through the view's sound engine. In OnKilled, it removes the
 * sound again. Run must happen before OnKilled so that the stored view and sound item are set.
 */
using System;
using Common.CommandBase;
using Common.World;
using Common.RealTime;
using Common.ODX;

namespace Client.CommandRendering
{
	[ODXDoc(Name = "Loop Sound", Tip = "Loop a sound (infinite command).")]
	public class TCommandLoopSound : TCommand
	{
		[ODXAttribute]
		[ODXConstraintIsSoundNotNull(Tip = "Sound to loop.")]
		public Int32 Sound;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Sound Volume", Min = 0.01, Max = 1.0)]
		public double Volume;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip = "If TRUE, sound will always be played, whatever camera position.")]
		public Boolean IsWithoutPosition;

		public TCommandLoopSound()
			: base()
		{
		}

		/// <summary>
		/// Always false, so the sound is only handled through the runtime command created below.
		/// </summary>
		public override Boolean IsAtomic
		{
			get { return (false); }
		}

		public override TTimeInterval GetScheduleData()
		{
			return (TTimeInterval.CreateInfinite());
		}

		public override TRuntimeCmd CreateRuntimeCmd()
		{
			return new TRuntimeCmdLoopSound(this);
		}

		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return (contextGetter.World.Scheduler.PhaseRenderingAnim);
		}
	}

	public class TRuntimeCmdLoopSound : TRuntimeCmd
	{
		private Client.View.TSoundItem m_SoundItem;
		private Client.View.TView m_View;

		// Constructors/destructors
		public TRuntimeCmdLoopSound(TCommandLoopSound command)
			: base(command)
		{
		}

		// Virtual methods
		public override void Run(IContextGetter contextGetter)
		{
			TCommandLoopSound loopSoundCommand = Command as TCommandLoopSound;
			m_View = contextGetter.Mobile.ViewAsSuper as Client.View.TView;
			// Passing null as the source makes the sound independent of position; otherwise the
			// unit is passed. The last argument is true here and false in the one-shot play
			// command.
			if (loopSoundCommand.IsWithoutPosition)
				m_SoundItem = m_View.SoundEngine.LaunchSound(loopSoundCommand.Sound, loopSoundCommand.Volume, null, true);
			else
				m_SoundItem = m_View.SoundEngine.LaunchSound(loopSoundCommand.Sound, loopSoundCommand.Volume, contextGetter.Unit, true);
		}

		protected override void OnKilled()
		{
			base.OnKilled();
			// Covers the case where no sound item was returned; the removal uses the view saved in
			// Run.
			if (m_SoundItem != null)
				m_View.SoundEngine.RemoveLoopingSound(m_SoundItem);
		}
	}
}
