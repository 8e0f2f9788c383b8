/*
 * Base for commands that act on the game manager. ExecuteAtomic is sealed: it takes the manager
 * from the context's world and passes that same world as both update callbacks. Subclasses
 * therefore implement only Execute and notify the world through those callbacks.
 */
using Common.CommandBase;
using Common.Game;
using Common.World;

namespace Common.CommandProtocol
{
    public abstract class TCommandOnGame : TCommandAtomic
    {
        protected abstract void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated);

        public TCommandOnGame()
            : base()
        {
        }

        public sealed override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TGameManager gameManager = contextGetter.World.GameManager;
            this.Execute(gameManager, contextGetter.World, contextGetter.World);
        }
    }
}
