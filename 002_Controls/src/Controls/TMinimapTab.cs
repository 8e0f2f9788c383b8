/*
 * Places a dynamic minimap of the current world inside the tab, scaled to fit and centred, with
 * the map name as a title strip on top in solo scenes.
 */
using Common.Geom;
using InGameGUI;
using Loader;
using Player;
using UnityEngine;

namespace Controls
{
    /// <summary>
    /// Minimap Tab for F4 dialog.
    /// </summary>
    public class TMinimapTab : TTab
    {
        public TMinimapTab(Rect rect)
            : base(rect)
        {
            // A 40-pixel title strip is reserved only in solo scenes, the only case where the map
            // name label is added.
            float titleHeightInPixel = 0;
            if (TScene.CurrentScene is TSceneSolo)
            {
                titleHeightInPixel = 40;
            }

            float marginInPixel = 5;
            TVector2D_F adjustedSize = (TVector2D_F)TSceneWorld.CurrentSceneWorld.WorldSlave.Size.ReduceSizeToFitInRect(new TVector2D(rect.width, rect.height - titleHeightInPixel), marginInPixel);
            // Centres the fitted map in the space below the title: in a 400x300 tab with a
            // 40-pixel title, a 250x250 fitted size starts 75 pixels from the left and 45 pixels
            // below the top.
            Rect minimapRect = new Rect(rect.xMin + ((rect.width - adjustedSize.X) / 2), rect.yMin + titleHeightInPixel + ((rect.height - titleHeightInPixel - adjustedSize.Y) / 2), adjustedSize.X, adjustedSize.Y);

            TDynamicMinimap minimap = new TDynamicMinimap(minimapRect, TSceneWorld.CurrentSceneWorld);
            AddControl(minimap);

            if (TScene.CurrentScene is TSceneSolo)
            {
                AddControl(new TLabel(new Rect(rect.xMin, rect.yMin, rect.width, titleHeightInPixel), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue((TScene.CurrentScene as TSceneSolo).I18NKeyMapName)));
            }
        }
    }
}
