/*
 * Sending side of a connection: connect, send a byte packet with an explicit length, and close.
 */
using System;
using System.Net.Sockets;

namespace Client.Protocol {

  public interface ISendPaquet {
    bool Connect();

    void SendPaquet(Byte[] paquet, Int32 length);

    void Close();
  }
}
