/*
 * RegisterAll accepts a TODX instance but its body is empty, so calling it registers nothing.
 */
using Common.ODX;
using Common.Player;
using Common.Unit;
using Player.OrderTree;
using UnitTemplate.UnitType;

namespace Player
{
    public class RegisterPlayer
    {
        public static void RegisterAll(TODX odx)
        {
        }
    }
}
