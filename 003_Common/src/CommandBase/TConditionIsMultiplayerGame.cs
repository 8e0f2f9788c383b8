/*
 * A condition that returns the world's multiplayer flag, so scripts can test whether the current
 * game is multiplayer.
 */
using Common.Unit;
using Common.ODX;
using Common.Geom;
using Common.World;

namespace Common.CommandBase
{
	[ODXDoc(Name = "Multiplayer Game", Tip = "TRUE if current game is a Multiplayer Game.")]
	public class TConditionIsMultiplayerGame : TCondition
	{
		public TConditionIsMultiplayerGame()
		{
		}

		public override bool IsTrue(IContextGetter contextGetter)
		{
			return contextGetter.World.IsMultiPlayer;
		}
	}
}
