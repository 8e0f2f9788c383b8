/*
 * Notified when a TChannel connects or disconnects; isVolontary is passed with the disconnect.
 */
using Common;

namespace Client.Protocol {
  public interface IChannelClient {
    void OnConnected(TChannel channel);
    void OnDisconnected(TChannel channel, bool isVolontary);
  }
}
