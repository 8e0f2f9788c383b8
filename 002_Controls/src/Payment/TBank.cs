using Controls;
using Player;
using Player.Avatar;

namespace Payment
{
    /// <summary>
    /// Where the player buys diamonds.
    /// </summary>
    public static class TBank
    {
        /// <summary>
        /// Opens the diamond purchase dialog over the current scene, as asked by the game (not by
        /// the player) because diamonds are missing.
        /// </summary>
        public static void DisplayBankToBuyDiamond(TAvatarContainer avatarContainerOrNull)
        {
            new TBuyDiamondDialog(TScene.CurrentScene, avatarContainerOrNull, false);
        }
    }
}
