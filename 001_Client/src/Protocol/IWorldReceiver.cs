/*
 * Receives command answers and end-of-frame calls, exposes a reader-writer lock for the world, and
 * reports latency in seconds.
 */
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.Server;

namespace Client.Protocol {
  public interface IWorldReceiver {
    TReaderWriterLock WorldReaderWriterLock { get; }

    void OnReceive(TCommandAnswer commandAnswer);
    void OnEndOfFrame();
    double CurrentLatencyInSeconds();
  }
}
