/*
 * Shows a slot-machine tab where the player picks a gold or diamond stake, spins three reels and
 * sees the server's result. The line table arrives once through a TMessageGetCasino reply. It is
 * cached in a static field shared by every tab instance, then sorted and indexed by Init. A Spin
 * click checks the balance, sends a TMessagePlayCasino and starts the reel animation.
 * OnMessageReceived stores the reply and its equipment, and OnGUI settles the reels and writes the
 * win or loss text once both the delays have passed and the reply is in; OnShow clears the stake
 * and result each time the tab appears.
 */
using System.Collections.Generic;
using Common.ODX;
using Common.World;
using Controls;
using Message.Avatar;
using Message.Ressource;
using Message.User;
using Player;
using UnityEngine;
using Loader;
using Common.Protocol;
using InGameGUI;
using Player.Helper;
using Common.Avatar;
using Common.Generic;
using System.Timers;
using System;
using Player.Avatar;

namespace Controls
{
    public class TCasinoTab : TTab, IOnMessageReceived, IComparer<TMsgStructCasinoLine>
    {
        /// <summary>
        /// Avatar whose gold is checked before a spin and whose equipment is sent with each spin
        /// and replaced from the reply.
        /// </summary>
        private TAvatarContainer m_AvatarContainer;

        private TRadioButtonGroup<TTextAndPrice> m_RadioButtonGroup;

        /// <summary>
        /// Line table sorted by PairWin then Id; while null the reels are not animated and the
        /// Rules button does nothing.
        /// </summary>
        private TList<TMsgStructCasinoLine> m_LineList;
        /// <summary>
        /// Same lines keyed by Id, so the three reel ids in a play reply can be turned into icons.
        /// </summary>
        private TDictionary<int, TMsgStructCasinoLine> m_LineDico;

        /// <summary>
        /// Icon ids drawn on the left, middle and right reels; they keep their last value between
        /// spins.
        /// </summary>
        private int m_IdImageVer1;
        private int m_IdImageVer2;
        private int m_IdImageVer3;

        /// <summary>
        /// True from an accepted Spin click until the third reel settles; while true the stake
        /// buttons and Spin are disabled.
        /// </summary>
        private bool m_IsPlaying;
        private System.DateTime m_DateStartPlaying;

        /// <summary>
        /// Reply for the current spin; cleared when a spin starts and again once its result is
        /// applied, so each reply is shown once.
        /// </summary>
        private TMessagePlayCasino m_MessagePlayCasino;

        /// <summary>
        /// Last outcome text; null hides the result area, and an amount of 0 makes the text fill
        /// the whole result box.
        /// </summary>
        private string m_ResultText;
        private int m_ResultAmount;
        private bool m_ResultIsDiamond;

        /// <summary>
        /// Chosen stake; 0 means nothing is picked and Spin is drawn as a disabled button.
        /// </summary>
        private int m_SelectedAmount;
        private bool m_SelectedIsDiamond;

        /// <summary>
        /// Static, so the line table is requested once and reused by every later tab instance.
        /// </summary>
        private static TMessageGetCasino m_MessageGetCasino;

        public TCasinoTab(Rect rect, TAvatarContainer avatarContainer)
            : base(rect)
        {
            m_AvatarContainer = avatarContainer;

            // Init runs before the controls are built: with a cached table it fills the reels at
            // once, otherwise it sends the request and the reply calls Init again.
            Init();

            AddControl(new TLabel(THelperRect.SubRect(MyRect, 0, 0, .39f, .1f),
                TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Select an amount")));

            // Left column holds gold stakes 5, 20, 100 and 1000, right column diamond stakes 1, 5,
            // 20 and 100; picking one calls OnSelected.
            m_RadioButtonGroup = new TRadioButtonGroup<TTextAndPrice>(THelperRect.SubRect(MyRect, 0, .1f, .4f, .8f), OnSelected);
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, 0, 0, .49f, .24f), null, 5, false));
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, 0, .25f, .49f, .24f), null, 20, false));
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, 0, .5f, .49f, .24f), null, 100, false));
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, 0, .75f, .49f, .24f), null, 1000, false));
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, .5f, 0, .49f, .24f), null, 1, true));
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, .5f, .25f, .49f, .24f), null, 5, true));
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, .5f, .5f, .49f, .24f), null, 20, true));
            m_RadioButtonGroup.AddButton(new TTextAndPrice(THelperRect.SubRect(m_RadioButtonGroup.MyRect, .5f, .75f, .49f, .24f), null, 100, true));

            AddControl(new TBox(THelperRect.SubRect(MyRect, .4f, 0, .6f, 1)));
        }

        public override void OnShow()
        {
            base.OnShow();

            m_SelectedAmount = 0;

            m_IsPlaying = false;
            m_ResultText = null;
            m_DateStartPlaying = System.DateTime.UtcNow;

            // Index -1 clears the radio selection, matching the stake reset above.
            m_RadioButtonGroup.SelectByIndice(-1);
        }

        /// <summary>
        /// Only records the chosen stake and currency; the spin itself starts from the Spin button.
        /// A null selection leaves the previous stake as it was.
        /// </summary>
        private void OnSelected(TTextAndPrice textAndPrice)
        {
            if (textAndPrice != null)
            {
                if (textAndPrice.IsDiamond)
                {
                    PlayDiamond(textAndPrice.Price);
                }
                else
                {
                    PlayGold(textAndPrice.Price);
                }
            }
        }

        protected override void OnGUI()
        {
            base.OnGUI();

            // While spinning, each reel shows a random icon every frame until its delay passes and
            // the server result exists. The reels settle at 0.5 s, 1 s and 1.5 s in turn. Until the
            // line table has arrived the reels keep their icons and the spin waits for it.
            if (m_IsPlaying && m_LineList != null)
            {
                // Draws
                if (System.DateTime.UtcNow > m_DateStartPlaying.AddSeconds(.5f) && m_MessagePlayCasino != null)
                {
                    m_IdImageVer1 = m_LineDico[m_MessagePlayCasino.IdX].Icon;
                }
                else
                {
                    m_IdImageVer1 = m_LineList[TSuper.RandomIntBetweenZeroAnd(m_LineList.Count)].Icon;
                }

                if (System.DateTime.UtcNow > m_DateStartPlaying.AddSeconds(1f) && m_MessagePlayCasino != null)
                {
                    m_IdImageVer2 = m_LineDico[m_MessagePlayCasino.IdY].Icon;
                }
                else
                {
                    m_IdImageVer2 = m_LineList[TSuper.RandomIntBetweenZeroAnd(m_LineList.Count)].Icon;
                }

                if (System.DateTime.UtcNow > m_DateStartPlaying.AddSeconds(1.5f) && m_MessagePlayCasino != null)
                {
                    m_IdImageVer3 = m_LineDico[m_MessagePlayCasino.IdZ].Icon;

                    m_IsPlaying = false;

                    if (m_MessagePlayCasino.WinRatio > 0)
                    {
                        m_ResultText = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You Win");
                        // Payout is ratio times stake, e.g. WinRatio 3 on a 20-diamond stake shows
                        // 60 diamonds.
                        m_ResultAmount = m_MessagePlayCasino.WinRatio * m_MessagePlayCasino.Amount;
                        m_ResultIsDiamond = m_MessagePlayCasino.IsDiamond;
                    }
                    else
                    {
                        m_ResultText = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You Lose");
                        m_ResultAmount = 0;
                    }

                    // On recalcule le montant de Diamond pour reset le timer
                    TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
                    // Clearing the reply keeps a later spin from settling on this result.
                    m_MessagePlayCasino = null;
                }
                else
                {
                    m_IdImageVer3 = m_LineList[TSuper.RandomIntBetweenZeroAnd(m_LineList.Count)].Icon;
                }
            }

            THelperGUI.Image(THelperRect.Grow(THelperRect.SquareCenter(THelperRect.SubRect(MyRect, .4f, .05f, .2f, .4f)), -2), m_IdImageVer1);
            THelperGUI.Image(THelperRect.Grow(THelperRect.SquareCenter(THelperRect.SubRect(MyRect, .6f, .05f, .2f, .4f)), -2), m_IdImageVer2);
            THelperGUI.Image(THelperRect.Grow(THelperRect.SquareCenter(THelperRect.SubRect(MyRect, .8f, .05f, .2f, .4f)), -2), m_IdImageVer3);

            // The enabled state is captured so controls are disabled only while spinning, and
            // turned back on at the end only if they were enabled on entry.
            var isEnabled = GUI.enabled;

            if (isEnabled)
            {
                if (m_IsPlaying)
                {
                    THelperGUI.SetIsEnabled(false);
                }
            }

            m_RadioButtonGroup.DoOnGUI();

            // The Button call runs first, so a click before the line table is loaded is consumed
            // without opening the dialog.
            if (THelperGUI.Button(THelperRect.CreateButtonRect(THelperRect.SubRect(MyRect, 0, .9f, .4f, .1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Rules")) && m_LineList != null)
            {
                new TCasinoRulesDialog(TScene.CurrentScene, m_LineList);
            }

            // Le bouton Spin
            Rect spinRect = THelperRect.CreateButtonRect(THelperRect.SubRect(MyRect, .8f, .65f, .2f, .1f));

            if (m_SelectedAmount > 0)
            {
                TTextAndPrice.Draw(
                    THelperRect.SubRect(MyRect, .4f, .45f, .6f, .2f),
                    null,
                    m_SelectedAmount,
                    m_SelectedIsDiamond);

                if (THelperGUI.Button(spinRect, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Spin")))
                {
                    var toDo = false;

                    // Diamonds are checked against the stored user data and gold against the
                    // avatar's equipment; a short balance opens the matching purchase dialog
                    // instead of spinning.
                    if (m_SelectedIsDiamond)
                    {
                        if (TStorageSingleton.GetSingleton().UserData.Diamond >= m_SelectedAmount)
                        {
                            m_ResultText = null;
                            m_IsPlaying = true;
                            m_DateStartPlaying = System.DateTime.UtcNow;

                            toDo = true;
                        }
                        else
                        {
                            Payment.TBank.DisplayBankToBuyDiamond(m_AvatarContainer);
                        }
                    }
                    else
                    {
                        if (m_AvatarContainer.Equipment.Gold >= m_SelectedAmount)
                        {
                            m_ResultText = null;
                            m_IsPlaying = true;
                            m_DateStartPlaying = System.DateTime.UtcNow;

                            toDo = true;
                        }
                        else
                        {
                            new TBuyGoldDialog(TScene.CurrentScene, m_AvatarContainer, false);
                        }
                    }

                    if (toDo)
                    {
                        TMessagePlayCasino message = new TMessagePlayCasino();

                        message.IdAvatar = m_AvatarContainer.IdOrZero;
                        message.Equipment = TODX.GetSingleton().Clone(m_AvatarContainer.Equipment);
                        message.IsDiamond = m_SelectedIsDiamond;
                        message.Amount = m_SelectedAmount;
                        // Drops any earlier reply so the reels keep spinning until this spin's own
                        // reply arrives.
                        m_MessagePlayCasino = null;
                        TMsgStructUserConfig msgStructUserConfig;

                        if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null)
                        {
                            msgStructUserConfig = TODX.GetSingleton().Clone(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull);
                        }
                        else
                        {
                            msgStructUserConfig = new TMsgStructUserConfig();
                        }
                        // The message carries the play count from before this spin; the stored
                        // count rises only while below 3, e.g. stored 2 sends 2 and stores 3, and
                        // the next spin sends 3 and stores nothing.
                        message.NbCasinoPlays = msgStructUserConfig.NbCasinoPlays;
                        if (msgStructUserConfig.NbCasinoPlays < 3)
                        {
                            msgStructUserConfig.NbCasinoPlays++;
                            TStorageSingleton.GetSingleton().SetMsgStructUserConfig(msgStructUserConfig);
                        }

                        TStorageSingleton.GetSingleton().SendDataAsync(this, message);

                        // System.Timers.Timer repeats by default, so the handler disables it to
                        // fire once, 3 s after the spin, then reports the play to the achievement
                        // engine from a thread-pool thread rather than the GUI loop.
                        Timer timer = new Timer(3000);
                        timer.Elapsed += delegate(object o, ElapsedEventArgs e)
                        {
                            timer.Enabled = false;

                            ((TAchievementEngine)TStorageSingleton.GetSingleton().AchievementEngine).OnAvatarPlayCasino(TStorageSingleton.GetSingleton().AchievementUserData);
                        };
                        timer.Enabled = true;
                    }
                }
            }
            else
            {
                // With no stake chosen, Spin is drawn in the disabled style and its result is
                // ignored.
                THelperGUI.Button(spinRect, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Spin"), "DisabledButton");
            }

            // Result Text
            Rect resultBoxRect = THelperRect.SubRect(MyRect, .4f, .75f, .6f, .25f);
            if (m_ResultText != null)
            {
                // A win shows the text on the left half and the amount with its currency on the
                // right; a loss shows the text alone.
                if (m_ResultAmount > 0)
                {
                    THelperGUI.Label(THelperRect.SubRect(resultBoxRect, 0, 0, .5f, 1), m_ResultText);

                    TTextAndPrice.Draw(
                        THelperRect.SubRect(resultBoxRect, .5f, 0, .5f, 1),
                        null,
                        m_ResultAmount,
                        m_ResultIsDiamond);
                }
                else
                {
                    THelperGUI.Label(THelperRect.SubRect(resultBoxRect, 0, 0, 1, 1), m_ResultText);
                }
            }

            if (isEnabled)
            {
                if (m_IsPlaying)
                {
                    THelperGUI.SetIsEnabled(true);
                }
            }
        }

        private void PlayGold(int amount)
        {
            m_ResultText = null;
            m_SelectedAmount = amount;
            m_SelectedIsDiamond = false;
        }

        private void PlayDiamond(int amount)
        {
            m_ResultText = null;
            m_SelectedAmount = amount;
            m_SelectedIsDiamond = true;
        }

        /// <summary>
        /// Without a cached table this sends the request; with one it sorts the list with Compare,
        /// indexes it by Id and seeds each reel with a random icon. Lines sharing an Id leave the
        /// last one in the dictionary.
        /// </summary>
        private void Init()
        {
            if (m_MessageGetCasino == null)
            {
                // Client
                TMessageGetCasino messageGetCasino = new TMessageGetCasino();

                TStorageSingleton.GetSingleton().SendDataAsync(this, messageGetCasino);
            }
            else
            {
                // Server
                m_LineList = m_MessageGetCasino.LineList;
                m_LineList.Sort(this);

                m_LineDico = new TDictionary<int, TMsgStructCasinoLine>();
                foreach (var line in m_LineList)
                {
                    m_LineDico[line.Id] = line;
                }

                m_IdImageVer1 = m_LineList[TSuper.RandomIntBetweenZeroAnd(m_LineList.Count)].Icon;
                m_IdImageVer2 = m_LineList[TSuper.RandomIntBetweenZeroAnd(m_LineList.Count)].Icon;
                m_IdImageVer3 = m_LineList[TSuper.RandomIntBetweenZeroAnd(m_LineList.Count)].Icon;
            }
        }

        /// <summary>
        /// A table reply is cached statically and Init is rerun to build the list. A play reply is
        /// kept for OnGUI to settle the reels, and its equipment replaces the avatar's at once,
        /// before the reels stop.
        /// </summary>
        public void OnMessageReceived(TMessage message)
        {
            if (message is TMessageGetCasino)
            {
                m_MessageGetCasino = message as TMessageGetCasino;

                Init();
            }

            if (message is TMessagePlayCasino)
            {
                m_MessagePlayCasino = message as TMessagePlayCasino;

                m_AvatarContainer.SetEquipment(m_MessagePlayCasino.Equipment);
            }
        }

        /// <summary>
        /// Orders lines by PairWin ascending and breaks ties by Id, e.g. two lines with PairWin 2
        /// and Ids 7 and 4 sort as 4 then 7.
        /// </summary>
        public int Compare(TMsgStructCasinoLine x, TMsgStructCasinoLine y)
        {
            if (x.PairWin == y.PairWin)
                return x.Id.CompareTo(y.Id);
            else
                return x.PairWin.CompareTo(y.PairWin);
        }
    }
}
