/*
 * Confirmation dialog for starting the survival arena on a given map with a given avatar. The
 * constructor builds the layout and sends an asynchronous request for the avatar's stats on that
 * map. OnMessageReceived fills the initially empty label with the best time when the reply
 * arrives. OnStart closes the dialog and pushes a loading scene for a solo game.
 */
using Common.ODX;
using UnityEngine;
using Common.Helper;
using Common.Generic;
using Common.Unit;
using Common.CommandBase;
using Common.World;
using Common.Protocol;
using Common.Geom;
using Common.Avatar;
using Message.Unit;
using Message.Image;
using Message.Sound;
using Message.Avatar;
using Message.Ressource;
using Client.CommandRendering;
using Client.Loader;
using Controls;
using Player;
using InGameGUI;
using Loader;

namespace Controls
{
    public class TStartSurvivalDialog : TDialogModal, IOnMessageReceived
    {
        private TAvatar m_Avatar;
        private readonly int IdMapVer;
        private TLabel m_Label;

        public TStartSurvivalDialog(TScene scene, TAvatar avatar, int idMapVer)
            : base(scene)
        {
            m_Avatar = avatar;
            this.IdMapVer = idMapVer;

            Rect rectGlobal = THelperRect.CreateRect(0.3f, 0.3f, 0.5f, 0.6f);

            AddControl(new TImageViewer(THelperRect.SquareCenter(THelperRect.SubRect(rectGlobal, 0f, 0f, 0.4f, 0.5f)), TConst.GetSingleton().Image.OutGameGUI.Survival));

            AddControl(new TLabel(THelperRect.SubRect(rectGlobal, 0.4f, 0f, 0.6f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Survival Mode"), "BoldText"));
            // Left empty until the stat reply arrives, and stays empty if the best time is not
            // positive.
            m_Label = new TLabel(THelperRect.SubRect(rectGlobal, 0.4f, 0.2f, 0.6f, 0.3f), "");
            AddControl(m_Label);
            AddControl(new TLabel(THelperRect.SubRect(rectGlobal, 0.1f, 0.5f, 0.8f, 0.3f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to die in the Arena?")));
            AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.SubRect(rectGlobal, 0, 0.85f, 0.48f, 0.15f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Let's Die!!!"), OnStart));
            Modal.AddButtonClose(THelperRect.CreateButtonRect(THelperRect.SubRect(rectGlobal, 0.52f, 0.85f, 0.48f, 0.15f)), "No, I'm scared");

            Modal.CenterAllControl();

            TMessageGetAvatarStatOnMap msg = new TMessageGetAvatarStatOnMap();
            msg.IdAvatar = m_Avatar.Id;
            msg.IdMapVer = idMapVer;
            // Passing this makes the dialog the receiver, so the reply comes back through
            // OnMessageReceived.
            TStorageSingleton.GetSingleton().SendDataAsync(this, msg);
        }

        private void OnStart()
        {
            Close();

            TLoaderSingleton.GetSingleton().RessourceLoader.GetMap_IFP(IdMapVer, null);
            // Survival always starts on Easy, with campaign map id 0, a configuration granting no
            // XP and no favourite-unit reward, and no persistent world data.
            TSceneSolo sceneSolo = new TSceneSolo(IdMapVer, EMapDifficulty.Easy, m_Avatar, 0, 392, false,
                new TMapConfigurationCampaign(0, 0, false), null);

            if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null && TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.HasBoughtSomething)
            {
                TScene.PushScene(new OutGameGUI.TSceneLoading(sceneSolo));
            }
            else
            {
                TScene.PushScene(new OutGameGUI.TSceneLoading(sceneSolo));
            }
        }

        public void OnMessageReceived(TMessage message)
        {
            // Replies of any other message type are ignored.
            if (message is TMessageGetAvatarStatOnMap)
            {
                TMessageGetAvatarStatOnMap msgIn = message as TMessageGetAvatarStatOnMap;

                // A best time of 0 or less leaves the label empty and sends nothing to the
                // Kongregate statistic.
                if (msgIn.BestTime > 0)
                {
                    m_Label.Text = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Best Time : {0}", THelperGameTime.ConvertGameTimeToString(msgIn.BestTime));
                    Platform.Kongregate.TKongregateStatistics.FireValue("Arena Hall Of Fame", (int)msgIn.BestTime);
                }
            }
        }
    }
}
