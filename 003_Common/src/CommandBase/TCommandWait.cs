/*
 * A script command that pauses for NbSeconds, optionally scaled per unit by
 * FuncMultiplicatorFromUnit. The command only holds settings and answers scheduler questions; the
 * actual waiting is done by its runtime, TRuntimeCmdWait, in the AI phase. A zero wait is atomic,
 * so sequences and parallels call ExecuteAtomic instead of creating a runtime, and Reduce_IFP
 * removes it from them entirely. With a multiplier set, the schedule data is reported as unknown,
 * because the real duration depends on the unit that runs the command.
 */
using System;
using Common.RealTime;
using Common.Interface;
using Common.World;
using Common.ODX;
using Common.CommandScript;
using Common.Unit;

namespace Common.CommandBase
{
	[ODXDoc(Name = "Wait", Tip = "Wait given amount of time.")]
	public class TCommandWait : TCommand, IScriptCommand
	{
		/// <summary>
		/// Base duration. The editor only accepts values of 0 or more. A value of 0 makes the
		/// command atomic. When a multiplier is set, the runtime waits NbSeconds times the
		/// multiplier.
		/// </summary>
		[ODX]
		[ODXConstraintIsDoublePositiveOrZero(Tip = "Waiting Time in seconds.")]
		public double NbSeconds;

		/// Give a function UserDefined that afects the time of the Wait command.
		/// usefull when you want to wait a longer or a smaller time, depending on the unit who launches the command.
		/// In order to use this function, you will need to use the constructor TCommandWait(double nbSeconds, Func<TUnit, double> funcMultiplicatorFromUnit)
		public readonly Func<TUnit, double> FuncMultiplicatorFromUnit;

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region Constructor
		public TCommandWait()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public TCommandWait(double nbSeconds)
		{
			NbSeconds = nbSeconds;
		}

		/// ////////////////////////////////////////////////////////////////////
		public TCommandWait(double nbSeconds, Func<TUnit, double> funcMultiplicatorFromUnit)
		{
			NbSeconds = nbSeconds;
			// Only this constructor sets the multiplier. TRuntimeCmdWait.Run calls it with the
			// launching unit, and while it is set GetScheduleData reports an unknown interval.
			FuncMultiplicatorFromUnit = funcMultiplicatorFromUnit;
		}
		#endregion

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region Public Methods
		/// ////////////////////////////////////////////////////////////////////
		public override TRuntimeCmd CreateRuntimeCmd()
		{
			// Each launch gets a new TRuntimeCmdWait that points back to this command, and the
			// command itself holds no run state.
			return new TRuntimeCmdWait(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			// Every wait from this command is scheduled in the AI phase.
			return contextGetter.World.Scheduler.PhaseAI;
		}

		/// ////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Overrided
		/// </summary>
		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			base.ExecuteAtomic(contextGetter);
		}
		#endregion

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region Public properties
		/// ////////////////////////////////////////////////////////////////////
		public override bool IsAtomic
		{
			get
			{
				// Exact comparison: only a value of exactly 0 is atomic, and any positive value
				// goes through TRuntimeCmdWait. The multiplier is not consulted, since 0 times any
				// factor is still 0.
				return (NbSeconds == 0.0f);
			}
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TTimeInterval GetScheduleData()
		{
			// The multiplier depends on the unit known only at run time, so no fixed duration can
			// be given. Without it, min and max are both NbSeconds, so 2.5 gives the interval 2.5
			// to 2.5.
			if (FuncMultiplicatorFromUnit != null)
				return TTimeInterval.CreateUnknown(); // Sometime it does, sometime is doesn't
			return TTimeInterval.CreateInterval(NbSeconds, NbSeconds); // In all case, it waits !
		}
		#endregion

		#region IScriptCommand Members
		/// ////////////////////////////////////////////////////////////////////
		public bool IsValid(TWorld world, out string error)
		{
			// Every configuration is accepted, and error is left null.
			error = null;
			return true;
		}

		/// ////////////////////////////////////////////////////////////////////
		public void SetLogScript(ILog logScriptOrNull)
		{
		}
		#endregion

		#region Reduce
		/// ////////////////////////////////////////////////////////////////////
		public override TCommand Reduce_IFP(ECommandEncapsulator commandEncapsulator)
		{
			// Si on attend 0 seconde dans une sequence ou un paralell
			if (NbSeconds == 0)
				if ((commandEncapsulator == ECommandEncapsulator.Sequence) || (commandEncapsulator == ECommandEncapsulator.Parallel))
				{
					// A zero wait does nothing inside a sequence or parallel, so returning null
					// removes it. A nonzero wait, or any other encapsulator, keeps the command
					// unchanged.
					return null;
				}
			return this;
		}

		#endregion




	}
}
