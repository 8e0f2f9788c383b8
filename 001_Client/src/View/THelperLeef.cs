

/*
 * Maps leaf layer names to numeric z-indexes and decides which indexes count as background. Enum
 * values that share a case get the same index. TLeefCommonWithElementStd.Project adds a Y-based
 * offset on top of every non-zero value.
 */
namespace Client.View
{
    public class THelperLeef
    {
        public static bool IsBackGround(int zindex)
        {
            // 380000 lies between CacheScenery (350000) and ShadowUnit (400000). Ground, stickers,
            // scenery and cached scenery are therefore background, while unit shadows and
            // everything above them are not.
            return zindex < 380000;
        }

        public static int ZIndex(TLeefZIndex leefZIndex)
        {
            // An enum value without a case returns -1.
            int res = -1;
            switch (leefZIndex)
            {
                // The fixed picture behind the whole map.
                case TLeefZIndex.INFINITE:
                    res = -100000;
                    break;
                case TLeefZIndex.Ground:
                case TLeefZIndex.BACKGROUND_0:
                    // Project adds no Y-based offset to zero, so ground leaves keep exactly this
                    // value.
                    res = 0;
                    break;
                case TLeefZIndex.Sticker0:
                case TLeefZIndex.Sticker:
                    res = 50000;
                    break;
                case TLeefZIndex.Sticker1:
                case TLeefZIndex.StickerLow:
                    res = 75000;
                    break;
                case TLeefZIndex.Sticker2:
                case TLeefZIndex.StickerMedium:
                    res = 100000;
                    break;
                case TLeefZIndex.Sticker3:
                case TLeefZIndex.StickerHigh:
                    res = 125000;
                    break;
                case TLeefZIndex.Sticker4:
                case TLeefZIndex.StickerUI:
                    res = 150000;
                    break;
                case TLeefZIndex.ShadowScenery:
                case TLeefZIndex.FootprintShadow:
                    // Shadows sit below scenery and statik units (300000), so those draw over
                    // them.
                    res = 200000;
                    break;
                case TLeefZIndex.Scenery:
                case TLeefZIndex.UnitStatik:
                    res = 300000;
                    break;
                case TLeefZIndex.CacheScenery:
                    res = 350000;
                    break;
                case TLeefZIndex.ShadowUnit:
                case TLeefZIndex.UnitShadow:
                    res = 400000;
                    break;
                case TLeefZIndex.SelectionUnit:
                case TLeefZIndex.SelectionCircle:
                    res = 450000;
                    break;
                case TLeefZIndex.Cadaver:
                case TLeefZIndex.CLOTHING_PLUS:
                    res = 475000;
                    break;
                case TLeefZIndex.ArtifactOnGround:
                    res = 500000;
                    break;
                case TLeefZIndex.Mover:
                case TLeefZIndex.UnitSign:
                case TLeefZIndex.BUILDING:
                    res = 550000;
                    break;
                // Drawn over the other units, below their projectiles.
                case TLeefZIndex.OVER:
                    res = 575000;
                    break;
                case TLeefZIndex.Projectile:
                case TLeefZIndex.ProjectileFX:
                    res = 600000;
                    break;
                case TLeefZIndex.UnitBar:
                case TLeefZIndex.LifeBar:
                    res = 650000;
                    break;
                case TLeefZIndex.DebugGridOnGround:
                    res = 700000;
                    break;
                case TLeefZIndex.SelectionMark:
                    res = 750000;
                    break;
                case TLeefZIndex.FX:
                case TLeefZIndex.Particle2D:
                    res = 800000;
                    break;
                case TLeefZIndex.SelectionRectangle:
                    res = 850000;
                    break;
                case TLeefZIndex.Text:
                case TLeefZIndex.TowerCaption:
                    res = 900000;
                    break;
                case TLeefZIndex.FogOfWar:
                case TLeefZIndex.TileCenterBasedSorting0:
                    res = 920000;
                    break;
                case TLeefZIndex.MouseCursor:
                    // The cursor sits above fog of war and text, and below only the scenario
                    // layers.
                    res = 950000;
                    break;
                case TLeefZIndex.ScenarioTip:
                case TLeefZIndex.Scenario:
                    res = 980000;
                    break;
            }

            return res;
        }
    }
}
