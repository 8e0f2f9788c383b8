/*
 * Abstract base for commands sent to the server. Each carries a serialized cookie and an optional
 * answer receiver set through SetReceiver, and runs through a TRuntimeCmdServer built by
 * CreateRuntimeCmd. Subclasses supply Execute on a world and say whether they must run between
 * ticks. Every one reports itself as non-atomic with an unknown schedule interval.
 */
using Common.World;
using System.Net;
using System.Net.Sockets;
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;

namespace Common.Server
{
	public abstract class TCommandServer : TCommand
	{
        public static bool MONITORING = true;

        [ODX]
        public int Cookie;

        private IReceiveAnswer m_IReceiveAnswer;

        public abstract void Execute(TWorld world);

        public abstract bool MustBeRunBetweenTicks { get; }


        protected IReceiveAnswer ReceiveAnswer 
        {
            get
            {
                return m_IReceiveAnswer;
            }
        }

        public void SetReceiver(IReceiveAnswer receiveAnswer)
        {
            m_IReceiveAnswer = receiveAnswer;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdServer(this);
        }

        public override bool IsAtomic { get { return false; } }
        
        public override TTimeInterval GetScheduleData() { return TTimeInterval.CreateUnknown(); }
     
	};
}
