/*
 * Chat message: text, game, user and people ids, plus a team-only flag.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.Base
{
	public class TMessageChat : TMessage
	{
		[ODX]
		public string Text;

		[ODX]
		public int GameId;

		[ODX]
		public int UserId;

		[ODX]
		public int PeopleId;

		[ODX]
		public bool IsOnlyForTeam;

		public TMessageChat() :
			base()
		{
		}
	}
}
