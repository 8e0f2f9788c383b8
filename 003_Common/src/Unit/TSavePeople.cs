/*
 * Saved form of a TPeople: Fill copies its id, RGB colour, player flag, team, login, camera move
 * and start and abandon flags, plus its GUI groups.
 */
using Common.Generic;
using Common.CommandProtocol;
using Common.ODX;

namespace Common.Unit
{
	public class TSavePeople : TSuper
	{
		[ODX]
		public int Id;
		[ODX]
		public int ColorR;
		[ODX]
		public int ColorG;
		[ODX]
		public int ColorB;
		[ODX]
		public bool IsPlayer;
		[ODX]
		public bool IsGameEnded;
		[ODX]
		public int Team;
		[ODX]
		public string Login;
		[ODX]
		public TMoveCamera MoveCamera;
		[ODX]
		public bool IsNotEvenStarted;
		[ODX]
		public bool IsAbandon;
		[ODX]
		public TList<TMsgGroup> GUIGroupsOrNull;

		internal virtual void Fill(TPeople people)
		{
			Id = people.Id;
			ColorR = people.ColorR;
			ColorG = people.ColorG;
			ColorB = people.ColorB;
			IsPlayer = people.IsPlayer;
			Team = people.Team;
			Login = people.Login;
			MoveCamera = people.MoveCamera;
			IsNotEvenStarted = people.IsNotEvenStarted;
			IsAbandon = people.IsAbandon;
			// Groups are copied from the dictionary's values only when any exist, so an empty
			// dictionary leaves GUIGroupsOrNull null.
			if (people.DicoGroups.Count > 0)
			{
				GUIGroupsOrNull = new TList<TMsgGroup>();
				foreach (TMsgGroup group in people.DicoGroups.Values)
				{
					GUIGroupsOrNull.Add(group);
				}
			}
		}
	}
}
