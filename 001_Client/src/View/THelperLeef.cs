

namespace Client.View
{
    /// <summary>
    /// Depth layers spaced apart so the height added at projection stays inside its layer.
    /// </summary>
    public class THelperLeef
    {
        public static bool IsBackGround(int zindex)
        {
            // Everything drawn below the shadow of units counts as background.
            return zindex < 380000;
        }

        public static int ZIndex(TLeefZIndex leefZIndex)
        {
            // Unknown values give -1, below ground.
            int res = -1;
            switch (leefZIndex)
            {
                case TLeefZIndex.Ground:
                    res = 0;
                    break;
                case TLeefZIndex.Sticker0:
                    res = 50000;
                    break;
                case TLeefZIndex.Sticker1:
                    res = 75000;
                    break;
                case TLeefZIndex.Sticker2:
                    res = 100000;
                    break;
                case TLeefZIndex.Sticker3:
                    res = 125000;
                    break;
                case TLeefZIndex.Sticker4:
                    res = 150000;
                    break;
                case TLeefZIndex.ShadowScenery:
                    res = 200000;
                    break;
                case TLeefZIndex.Scenery:
                    res = 300000;
                    break;
                case TLeefZIndex.CacheScenery:
                    res = 350000;
                    break;
                case TLeefZIndex.ShadowUnit:
                    res = 400000;
                    break;
                case TLeefZIndex.SelectionUnit:
                    res = 450000;
                    break;
                case TLeefZIndex.Cadaver:
                    res = 475000;
                    break;
                case TLeefZIndex.ArtifactOnGround:
                    res = 500000;
                    break;
                case TLeefZIndex.Mover:
                    res = 550000;
                    break;
                case TLeefZIndex.Projectile:
                    res = 600000;
                    break;
                case TLeefZIndex.UnitBar:
                    res = 650000;
                    break;
                case TLeefZIndex.DebugGridOnGround:
                    res = 700000;
                    break;
                case TLeefZIndex.SelectionMark:
                    res = 750000;
                    break;
                case TLeefZIndex.FX:
                    res = 800000;
                    break;
                case TLeefZIndex.SelectionRectangle:
                    res = 850000;
                    break;
                case TLeefZIndex.Text:
                    res = 900000;
                    break;
                // Fog of war covers all game items but not cursor and tips.
                case TLeefZIndex.FogOfWar:
                    res = 920000;
                    break;
                case TLeefZIndex.MouseCursor:
                    res = 950000;
                    break;
                case TLeefZIndex.ScenarioTip:
                    res = 980000;
                    break;
            }

            return res;
        }
    }
}
