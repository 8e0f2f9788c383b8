/*
 * Congratulation dialog for reaching a tier. It shows one of two completion images, a translated
 * tier heading and message, and a "Close" button, then centres everything.
 */
using UnityEngine;
using Player;
using Canvas;
using Message.Ressource;
using Loader;
using Message;
using Common.Geom;
using InGameGUI;

namespace Controls
{
    public class TNewTierDialog : TDialogModal
    {
        private readonly int IdMapVer;
        private TLabel m_Label;

        public TNewTierDialog(TScene scene, int tier)
            : base(scene)
        {
            // All positions below are sub-rectangles of this one area, given as fractions of it.
            Rect rect = THelperRect.CreateRect(0.3f, 0.3f, 0.5f, 0.6f);

            // Tier 2 shows the CompletedNormal image, and every other tier shows CompletedHard.
            if (tier == 2)
            {
                AddControl(new TImageViewer(THelperRect.SquareCenter(THelperRect.SubRect(rect, 0.0f, 0.0f, 0.4f, 0.3f)), TConst.GetSingleton().Image.OutGameGUI.CompletedNormal));
            }
            else
            {
                AddControl(new TImageViewer(THelperRect.SquareCenter(THelperRect.SubRect(rect, 0.0f, 0.0f, 0.4f, 0.3f)), TConst.GetSingleton().Image.OutGameGUI.CompletedHard));
            }
            // The tier number is passed to GetI18NValue as a format argument for the "{0}"
            // placeholder.
            AddControl(new TLabel(THelperRect.SubRect(rect, 0.3f, 0.0f, 0.7f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Echelon {0}/3", tier), "BoldText"));
            AddControl(new TLabel(THelperRect.SubRect(rect, 0.1f, 0.3f, 0.8f, 0.5f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Congratulations! You have reached Tier {0}/3.", tier)));
            Modal.AddButtonClose(THelperRect.CreateButtonRect(THelperRect.SubRect(rect, 0.3f, 0.85f, 0.4f, 0.15f)), "Close");
            Modal.CenterAllControl(true);
        }
    }
}
