/*
 * Drives a timed camera move for one faction, from one tag unit's 2D position to another's,
 * optionally changing zoom between two values. The command validates its settings and produces a
 * TRuntimeCmdMoveCamera. On Run, that runtime builds a TMoveCamera with start and end game times
 * and assigns it to the faction's people. A timer then fires twice: the first tick schedules the
 * second after TimeLengthInSeconds, and the second clears the faction's MoveCamera and kills the
 * runtime command.
 */
using System;

using Common.CommandBase;
using Common.ODX;
using Common.World;
using Common.CommandScript;
using Common.Unit;
using Common.Geom;
using Common.RealTime;
using Common.Interface;

using UnitTemplate.UnitType;

namespace UnitTemplate.CommandScript
{
    [ODXDoc(Name = "Move Camera", Tip = "Takes full control of Camera, and move it. All units are unselected and remain unselected during move.")]
    public class TCommandMoveCamera : TCommand, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsUnitNotNull(Tip = "Origin Location.", UnitFilterType = typeof(TUnitFilterTag))]
        public int OriginLocation;
        [ODX]
        [ODXConstraintIsUnitNotNull(Tip = "Target Location.", UnitFilterType = typeof(TUnitFilterTag))]
        public int TargetLocation;

        [ODX]        
        [ODXConstraintIsBoolean(Tip = "If TRUE, Zoom is changed using OriginZoom and TargetZoom")]
        public bool ModifyZoom;

        [ODXConstraintIsDoubleBorne(Tip = "Origin Zoom (Action=55, Commander=43).", Min = 15, Max = 70)]
        [ODX]
        public double OriginZoom;
        [ODXConstraintIsDoubleBorne(Tip = "Target Zoom (Action=55, Commander=43).", Min = 15, Max = 70)]
        [ODX]
        public double TargetZoom;

        [ODXConstraintIsDoublePositiveOrZero(Tip = "Time to move.")]
        [ODX]
        public double TimeLengthInSeconds;

        [ODX]
        [ODXConstraintIsPeopleNotNull(Tip = "New Faction.")]
        public int Faction;

        private ILog m_LogScriptOrNull;

        internal ILog LogScriptOrNull { get { return m_LogScriptOrNull; } }

        public TCommandMoveCamera()
            : base()
        {
        }

        /// <summary>
        /// Checks stop at the first failure, in this order: the origin exists and is a tag, the
        /// target exists and is a tag, then the faction exists. Zoom and duration are not checked
        /// here.
        /// </summary>
        public bool IsValid(TWorld world, out string error)
        {
            TUnit unitOrNull;
            if (!world.UnitDico.TryGetValue(OriginLocation, out unitOrNull))
            {
                error = "Unknown OriginLocation with Id=" + OriginLocation;
                return false;
            }
            if (!(unitOrNull.UnitType is TUnitTemplateBalise))
            {
                error = "OriginLocation with Id=" + OriginLocation + " is not a Tag";
                return false;
            }
            if (!world.UnitDico.TryGetValue(TargetLocation, out unitOrNull))
            {
                error = "Unknown TargetLocation with Id=" + TargetLocation;
                return false;
            }
            if (!(unitOrNull.UnitType is TUnitTemplateBalise))
            {
                error = "TargetLocation with Id=" + TargetLocation + " is not a Tag";
                return false;
            }

            if (world.GetPeopleFromId(Faction) == null)
            {
                error = "Unknown Faction Id=" + Faction;
                return false;
            }
            error = null;

            return true;
        }

        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdMoveCamera(this);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override bool IsAtomic
        {
            get
            {
                // A zero duration makes the command atomic; any positive duration makes it a timed
                // command.
                return TimeLengthInSeconds == 0;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            // Both bounds are the duration, so a 5 second move gives an interval of 5 to 5.
            return TTimeInterval.CreateInterval(TimeLengthInSeconds, TimeLengthInSeconds);
        }
    }

    public class TRuntimeCmdMoveCamera : TRuntimeCmd, IOnTimer
    {
        /// <summary>
        /// The timer drives the start and end ticks. m_People is the faction whose MoveCamera is
        /// set on Run and cleared at the end.
        /// </summary>
        TTaskTimer m_TaskTimer;
        TPeople m_People;

        public TRuntimeCmdMoveCamera(TCommand command)
            : base(command)
        {
        }

        public override void Run(global::Common.World.IContextGetter contextGetter)
        {
            TCommandMoveCamera command = Command as TCommandMoveCamera;

            // The timer is started at the current game time, and its first tick is handled as the
            // start in OnTimer.
            m_TaskTimer = new TTaskTimer(contextGetter.World.Scheduler.PhaseAI, this);
            m_TaskTimer.Run(contextGetter.World.Scheduler.GameTimeInSeconds);

            m_People = contextGetter.World.GetPeopleFromId(command.Faction);

            TMoveCamera moveCamera = new TMoveCamera();

            moveCamera.StartGameTime = contextGetter.World.Scheduler.GameTimeInSeconds;
            // For a move begun at game time 100 with a 4 second length, the camera move runs from
            // 100 to 104.
            moveCamera.EndGameTime = contextGetter.World.Scheduler.GameTimeInSeconds + command.TimeLengthInSeconds;

            moveCamera.OriginLocation = contextGetter.World.UnitDico[command.OriginLocation].Position2D;
            moveCamera.TargetLocation = contextGetter.World.UnitDico[command.TargetLocation].Position2D;

            moveCamera.ModifyZoom = command.ModifyZoom;
            moveCamera.OriginZoom = command.OriginZoom;
            moveCamera.TargetZoom = command.TargetZoom;

            // Assigning the move to the people starts it; it stays in place until the end tick
            // sets it back to null.
            m_People.MoveCamera = moveCamera;
        }

        public void OnTimer(bool isFirstTimer, out double waitingTime)
        {
            TCommandMoveCamera command = Command as TCommandMoveCamera;
            
            // The second tick ends the move: it clears the faction's MoveCamera and kills this
            // runtime command.
            if (!isFirstTimer)
            {
                // The out parameter must be assigned on every path, even though the command is
                // killed right after.
                waitingTime = 10000;
                if (command.LogScriptOrNull != null)
                    command.LogScriptOrNull.Log(0, delegate() { return "MoveCamera End."; });
                m_People.MoveCamera = null;
                Kill();
            }
            else
            {
                // The first tick only logs and asks to be called again after the full move
                // duration.
                waitingTime = command.TimeLengthInSeconds;
                if (command.LogScriptOrNull != null)
                    command.LogScriptOrNull.Log(0, delegate() { return "MoveCamera Start."; });
            }
        }
        /// <summary>
        /// Killing the timer here stops any pending tick once the command is killed, whether by its
        /// end tick or from outside.
        /// </summary>
        protected override void OnKilled()
        {
            base.OnKilled();

            if (m_TaskTimer != null)
                m_TaskTimer.Kill();
        }
    }
}
