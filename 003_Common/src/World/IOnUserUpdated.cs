/*
 * Callback handed a user after that user is updated.
 */
using Common.Game;
using Common.Unit;

namespace Common.World
{
    public interface IOnUserUpdated
    {
        void OnUserUpdated(TUser user);
    }
}
