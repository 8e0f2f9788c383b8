using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.I18N {
//The i18n with the specified Id is assigned to the campaign with the specifed Id.
public class TMessageAssignI18NToCampaignAsync : TMessage {
    /// <summary>
    /// Links an i18n entry to a campaign.
    /// </summary>
    [ODXAttribute]
    public Int32 IdI18N;

    [ODXAttribute]
    public Int32 IdCampaign;

    public TMessageAssignI18NToCampaignAsync() { }

    /// <summary>
    /// A newer assignment of the same IdI18N replaces the queued one, whatever its campaign, so the
    /// last assignment wins.
    /// </summary>
    public override bool CanBeMergedWith(TMessage message, out TMessage mergedMessage) {
      mergedMessage = message;
      return message is TMessageAssignI18NToCampaignAsync && (message as TMessageAssignI18NToCampaignAsync).IdI18N == IdI18N;
    }
  }
}
