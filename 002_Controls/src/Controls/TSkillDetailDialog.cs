/*
 * Modal showing one skill level's details with a Close button; skillDetail.Init runs only after
 * Modal.CenterAllControl.
 */
using Common.Avatar;
using Common.Unit;
using Loader;
using Message.Ressource;
using Message.Unit;
using Player;

namespace Controls
{
	public class TSkillDetailDialog : TDialogModal
    {
		public TSkillDetailDialog (Player.TScene scene, TBonusAndSkillType bonusAndSkillType, int skillLevel) : base (scene)
		{
			TSkillDetail skillDetail;

            AddControl(skillDetail=new TSkillDetail(InGameGUI.THelperRect.CreateRect(0.3f,0.2f,0.5f,0.3f),bonusAndSkillType,skillLevel));
            AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.CreateRect(0.4f, 0.55f, 0.3f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Close"), Close));

			Modal.CenterAllControl (true);

			skillDetail.Init ();
		}
    }
}
