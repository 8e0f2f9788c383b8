/*
 * Message carrying XP to add for one game, plus a level-up flag. Pending messages for the same
 * game can be folded into one.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.Game;


namespace Message.Game {
public class TMessageAddXPFromKill : TMessage {

  [ODXAttribute]
  public Int32 IdGame;

  [ODXAttribute]
  public Int32 XPFromKillToAdd;

  [ODXAttribute]
  public Boolean IsLevelUp;

  public TMessageAddXPFromKill() { }

  //A message can supercede another before being processed by the server
  public override bool CanBeMergedWith(TMessage message, out TMessage mergedMessage) {
    mergedMessage = null;
    // Merges only with another TMessageAddXPFromKill that has the same IdGame. Otherwise
    // mergedMessage stays null and false is returned.
    bool ok = message is TMessageAddXPFromKill && (message as TMessageAddXPFromKill).IdGame == IdGame;
    if(ok) {
      var tmp_mergedMessage = new TMessageAddXPFromKill();
      mergedMessage = tmp_mergedMessage;

      tmp_mergedMessage.IdGame = IdGame;
      // The flags are OR-ed and the XP is summed. For example, 30 XP without level-up plus 50 XP
      // with level-up gives 80 XP with IsLevelUp true.
      tmp_mergedMessage.IsLevelUp = (message as TMessageAddXPFromKill).IsLevelUp || IsLevelUp;
      tmp_mergedMessage.XPFromKillToAdd = (message as TMessageAddXPFromKill).XPFromKillToAdd + XPFromKillToAdd;
    }
    return ok;
  }
}
}
