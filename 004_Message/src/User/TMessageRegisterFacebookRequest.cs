/*
 * Tracks a Facebook request by its campaign, the request's identifier string and a list of user
 * strings, all marked mandatory.
 */
using Common.ODX;
using Common.Protocol;
using Message.Common;
using Common.Generic;

namespace Message.User
{
	/// <summary>
	/// To keep track of facebook request.
	/// </summary>
    [ODXType(HasConstraints=true)]
	public class TMessageRegisterFacebookRequest: TMessage
	{
		[ODXPropertyOrField(IsMandatory=true)]
		public int IdCampaign;

		[ODXPropertyOrField(IsMandatory=true)]
		public string FacebookIdRequest;

		/// <summary>
		/// Each entry is a TMsgStructString wrapper, not a plain string.
		/// </summary>
		[ODXPropertyOrField(IsMandatory=true)]
		public TList<TMsgStructString> ListUser;
	}
}
