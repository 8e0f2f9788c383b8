/*
 * Picks one of two sub-commands at random, Command1 with probability PercentChoiceCommand1
 * percent. The edge values 0 and 100 make the choice fixed, so atomicity and schedule data then
 * depend only on the one reachable command; otherwise both must be atomic and both intervals are
 * combined with OrWith.
 */
using Common.ODX;
using Common.Geom;
using Common.CommandScript;
using Common.World;

namespace Common.CommandBase
{
    /// <summary>
    ///	Command schedule sub-command randomly (random is ~equally distributed).
    /// </summary>
    [ODXDoc(Name="Choose Random", Tip="Randomly choose action.")]
    public class TCommandRandom : TCommandWithTwoSubCommand, IScriptCommand
    {
        /// <summary>
        /// Pourcentage de sélection de la commande 1 pour les TCommandRandom ou TAiOdds
        /// </summary>
        [ODX]
        [ODXConstraintIsDoubleBorne(Min = 0d, Max = 100d, Tip = "Percent of choice for Command1 to be chosen instead of Command2.")]
        public double PercentChoiceCommand1;

        public TCommandRandom()
            : base()
        {
        }

        public override Common.RealTime.TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return null;
        }

        public override bool IsAtomic
        {
            get 
            {
                // At 0 only Command2 can run and at 100 only Command1, so the other command is
                // ignored.
                if (PercentChoiceCommand1 == 0)
                {
                    return Command2.IsAtomic;
                }
                if (PercentChoiceCommand1 == 100)
                {
                    return Command1.IsAtomic;
                }
                return Command1.IsAtomic &&
                    Command2.IsAtomic;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            if (PercentChoiceCommand1 == 0)
            {
                return Command2.GetScheduleData();
            }
            if (PercentChoiceCommand1 == 100)
            {
                return Command1.GetScheduleData();
            }
            return Command1.GetScheduleData().OrWith(Command2.GetScheduleData());
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdRandom(this);
        }

        public TCommand GetRandomCommand()
        {
            // Exact 0 and 100 bypass the draw, so the choice agrees with IsAtomic and
            // GetScheduleData.
            if (PercentChoiceCommand1 == 0d)
                return Command2;
            if (PercentChoiceCommand1 == 100d)
                return Command1;
            // The random value is scaled to percent and compared with <=; e.g. with 30, a draw of
            // 0.25 gives 25 and Command1, while a draw of 0.75 gives 75 and Command2.
            double randNum = TSuper.RandomDoubleBetweenZeroAndOne() * 100d;
            if (randNum <= PercentChoiceCommand1)
                return Command1;
            return Command2;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TCommand c = GetRandomCommand();
            c.ExecuteAtomic(contextGetter);
        }

        public bool IsValid(Common.World.TWorld world, out string error)
        {
            // Stops at the first invalid command and returns its error, even for a command the
            // percent can never select.
            return (Command1 as IScriptCommand).IsValid(world, out error) &&
                (Command2 as IScriptCommand).IsValid(world, out error);
        }

        public void SetLogScript(Common.Interface.ILog logScriptOrNull)
        {
        }
    }
}
