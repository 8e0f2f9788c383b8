/*
 * Modal shown when a random artifact is won, holding a congratulation label, the artifact's
 * details and a Close button.
 */
using InGameGUI;
using Common.Avatar;
using Controls;
using Message.Ressource;
using Player.Avatar;
using Player.Helper;
using Player;
using UnityEngine;
using Loader;
using Common.Protocol;

namespace Controls
{
    public class TDealerRandomWinDialog : TDialogModal
	{
		public TDealerRandomWinDialog(TScene scene, TArtifactInstance artifactInstance)
			: base(scene)
		{
			// Rects are relative to the dialog: the label on top, the artifact details below it,
			// the Close button under those.
			AddControl(new TLabel(THelperRect.CreateRect (0, 0, .4f, .1f), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Congratulation, you won a new Artifact!")));
			AddControl(new TArtifactDetail(THelperRect.CreateRect (0, .1f, .4f, .3f), artifactInstance));

			// Le bouton close
			AddControl(new TButton(THelperRect.CreateButtonRect (THelperRect.CreateRect (.1f, .45f, .2f, .1f)), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Close"), Close));

			Modal.CenterAllControl();
		}
	}
}
