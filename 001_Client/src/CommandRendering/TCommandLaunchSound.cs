/*
 * Plays a sound once as an atomic command, skipping it when it is tied to a unit that the player
 * cannot see.
 */
using System;
using Common.CommandBase;
using Common.World;
using Common.ODX;

namespace Client.CommandRendering
{
	[ODXDoc(Name = "Play Sound", Tip = "Launch a sound and continue (atomic command).")]
	public class TCommandLaunchSound : TCommandAtomic
	{
		[ODXAttribute]
		[ODXConstraintIsSoundNotNull(Tip = "Sound to launch.")]
		public Int32 Sound;

		[ODXAttribute]
		[ODXConstraintIsDoubleBorne(Tip = "Sound Volume", Min = 0.01, Max = 1.0)]
		public double Volume;

		[ODXAttribute]
		[ODXConstraintIsBoolean(Tip = "If TRUE, sound will always be played, whatever camera position.")]
		public Boolean IsWithoutPosition;

		public TCommandLaunchSound()
			: base()
		{
		}

		public TCommandLaunchSound(Int32 idSoundVer, double volume)
			: base()
		{
			Sound = idSoundVer;
			Volume = volume;
		}

		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			// Plays when the sound is unpositioned, when there is no unit, or when the unit is
			// visible. With no unit and positioning on, null is passed as the source.
			if ((IsWithoutPosition) || (contextGetter.Unit == null) || (contextGetter.Unit.UnitClientData.IsVisibleForPlayer(true)))
			{
				Client.View.TView view = contextGetter.Mobile.ViewAsSuper as Client.View.TView;
				if (IsWithoutPosition)
					view.SoundEngine.LaunchSound(Sound, Volume, null, false);
				else
					view.SoundEngine.LaunchSound(Sound, Volume, contextGetter.Unit, false);
			}
		}
	}
}
