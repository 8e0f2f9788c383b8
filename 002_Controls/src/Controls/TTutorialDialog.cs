/*
 * Tutorial dialog with an icon, bold title, message and "Close" button. The icon, title and
 * message appear only when the current campaign has a non-zero RandomUnit whose unit type the
 * loader returns at once. Otherwise only the close button is shown.
 */
using UnityEngine;
using Player;
using Canvas;
using Message.Ressource;
using Loader;
using Message;
using Common.Geom;
using InGameGUI;
using Client;
using Client.Loader;

namespace Controls
{
    public class TTutorialDialog : TDialogModal
    {
        public TTutorialDialog(TScene scene, int icon, string title, string message)
            : base(scene)
        {
            Rect rect = InGameGUI.THelperRect.CreateRect(0.3f, 0.3f, 0.5f, 0.6f);

            if (TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).RandomUnit != 0)
            {
                // A null callback is passed, so a unit type that is not available right now leaves
                // the dialog without its content.
                TUnitTypeCacheElement cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).RandomUnit, null);
                if (cacheElement != null)
                {
                    AddControl(new TImageViewer(THelperRect.SquareCenter(THelperRect.SubRect(rect, 0.0f, 0.0f, 0.4f, 0.3f)), icon));
                    AddControl(new TLabel(THelperRect.SubRect(rect, 0.3f, 0.0f, 0.7f, 0.2f), title, "BoldText"));
                    AddControl(new TLabel(THelperRect.SubRect(rect, 0.1f, 0.3f, 0.8f, 0.5f), message));
                }
            }
            Modal.AddButtonClose(THelperRect.CreateButtonRect(THelperRect.SubRect(rect, 0.3f, 0.85f, 0.4f, 0.15f)), "Close");

            // Centring runs after the close button is added, so it covers both layouts.
            Modal.CenterAllControl(true);
        }
    }
}
