/*
 * Tests the shops and boards in two ways. RunShops and RunBoards play the host through timed
 * clicks and taps, as MenuTests does, and then check the server state, output and logs. The other
 * facts build a TGameServer directly with Server and drive it with Ask, which packs one query as
 * the client does and unpacks the reply. Server hands out the created user and avatar objects, and
 * the asserts read them after each call, so they see the changes the server makes. Each direct
 * fact builds its own server, so no state carries from one to the next.
 */
using System;
using System.IO;
using System.Linq;
using Common.Avatar;
using Common.Compress;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.Server;
using GameServer;
using Host;
using Message.Action;
using Message.Avatar;
using Message.Base;
using Message.User;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The menu's shops and boards as the player runs them (server stand-in and host in process),
    /// then the server's rules they rest on. Points tapped (GUI pixels of the 960x600 screen): on
    /// the campaign map, the gift of TAddGiftDialog (480,306), the diamond counter (782,27), the
    /// first product of TBuyDiamondDialog (306,291), the free diamonds (907,27), the gold counter
    /// (633,27) and the first line of TBuyGoldDialog (278,312), the first special
    /// offer of the Shop tab (327,289), its gold button and the sell button (818,507), the first bag
    /// slot (92,471), the casino's 5 gold stake (148,215); on the main menu, the sound (103,34),
    /// achievements (165,34), rankings (290,34), help (614,27) and quit (40,34) icons, the first
    /// achievement (224,309), and the close icons of the achievements and rankings dialogs (71,66)
    /// and of the help dialog (173,106).
    /// </summary>
    [Collection("Server")]
    public class ShopTests
    {
        [Fact]
        public void DailyGift_ThenDealerLotteryCasino_MoveGoldAndArtifacts_BuyingDiamondsCreditsNothing()
        {
            THostRun.Check(typeof(ShopTests), nameof(RunShops));
        }

        [Fact]
        public void MainMenu_AchievementsRankingsHelpSound_ThenQuitYesQuits()
        {
            THostRun.Check(typeof(ShopTests), nameof(RunBoards));
        }

        /// <summary>
        /// A user who played yesterday: the login gives day 2's gift, 400 gold (Const.json), taken
        /// into the new avatar's equipment; with it the first of the special offers (Rare, 200),
        /// the Leather Armor of the bag sold (15) and a lottery spin (100); the casino takes a 5 gold
        /// stake; 100 gold are bought for 2 diamonds. The diamond shop and the free diamonds only reach
        /// the store and Tapjoy stand-ins.
        /// </summary>
        public static string RunShops()
        {
            const string map = "TSceneCampaignMap";
            // Clicks are queued up to frame 910 and taps up to 730, so the run waits long after
            // the map shows, within MaxFrames.
            THost host = new THost { UntilScene = map, MaxFrames = 1500, FramesAfterUntil = 810 };
            host.Clicks.Add(new TClick { Text = "Close", Frame = 80 });
            host.Clicks.Add(new TClick { Text = "Continue", Frame = 130 });
            host.Clicks.Add(new TClick { Text = "Start", Frame = 130 });
            // The gift of TAddGiftDialog, then Add to Equipment, which moves the 400 gold into the
            // avatar.
            host.Pointers.Add(THostRun.Tap(map, 480, 306, 40));
            host.Clicks.Add(new TClick { Text = "Add to Equipment", Frame = 230 });
            host.Pointers.Add(THostRun.Tap(map, 782, 27, 140));
            host.Pointers.Add(THostRun.Tap(map, 306, 291, 170));
            host.Clicks.Add(new TClick { Text = "Buy", Frame = 330 });
            host.Clicks.Add(new TClick { Text = "Close", Frame = 360 });
            // The free diamonds tap, whose effect is checked as the Tapjoy.ShowOffers log line.
            host.Pointers.Add(THostRun.Tap(map, 907, 27, 250));
            // Gold counter, then the first line of TBuyGoldDialog and Buy: 100 gold for 2
            // diamonds.
            host.Pointers.Add(THostRun.Tap(map, 633, 27, 280));
            host.Pointers.Add(THostRun.Tap(map, 278, 312, 310));
            host.Clicks.Add(new TClick { Text = "Buy", Frame = 460 });
            // Shop tab: the first special offer is bought with its gold button and confirmed, then
            // the first bag slot is sold the same way.
            host.Clicks.Add(new TClick { Text = "Shop", Frame = 520 });
            host.Pointers.Add(THostRun.Tap(map, 327, 289, 410));
            host.Pointers.Add(THostRun.Tap(map, 818, 507, 440));
            host.Clicks.Add(new TClick { Text = "OK", Frame = 610 });
            host.Pointers.Add(THostRun.Tap(map, 92, 471, 500));
            host.Pointers.Add(THostRun.Tap(map, 818, 507, 530));
            host.Clicks.Add(new TClick { Text = "OK", Frame = 700 });
            // Lottery: select a prize, spin and close; the spin costs 100 gold and adds one
            // artifact.
            host.Clicks.Add(new TClick { Text = "Lottery", Frame = 730 });
            host.Clicks.Add(new TClick { Text = "Select", Frame = 750 });
            host.Clicks.Add(new TClick { Text = "Spin", Frame = 770 });
            host.Clicks.Add(new TClick { Text = "Close", Frame = 810 });
            // Casino: the 5 gold stake, then Spin.
            host.Clicks.Add(new TClick { Text = "Casino", Frame = 840 });
            host.Pointers.Add(THostRun.Tap(map, 148, 215, 730));
            host.Clicks.Add(new TClick { Text = "Spin", Frame = 910 });
            return THostRun.Play(host, (server, h) =>
            {
                lock (server.State.Lock)
                {
                    TServerUser user = server.State.Users.Single();
                    TServerAvatar avatar = user.Avatars.Single(a => a.IdCampaign == 2);
                    TDictionary<int, int> held = avatar.Equipment.GetAllArtifactQuantity();
                    // The TSceneMain marker in the output shows the gift dialog's scene was
                    // reached, and an empty gift list shows the gift was taken.
                    if (!h.Output.ToString().Contains("scene TSceneMain") || user.Gifts.Count != 0)
                    {
                        return "the daily gift was not shown or not taken";
                    }
                    int caps = held.ContainsKey(101) ? held[101] : 0;
                    int armors = held.ContainsKey(100) ? held[100] : 0;
                    // The bought offer plus the lottery artifact make 2, counting the ids 101 and
                    // 100 together; the sold Leather Armor must not remain.
                    if (caps + armors != 2)
                    {
                        return "not in the equipment: the offer bought and the artifact won at the lottery, without the Leather Armor sold";
                    }
                    int gold = held.ContainsKey(TArtifactConst.GOLD) ? held[TArtifactConst.GOLD] : 0;
                    // 400 + 100 - 200 + 15 - 100 - 5 = 210; any casino win is the stake times a
                    // whole ratio, so gold must be 210 plus a multiple of 5, after exactly one
                    // casino play.
                    if (gold < 210 || (gold - 210) % 5 != 0 || user.Config == null || user.Config.NbCasinoPlays != 1)
                    {
                        return "400 gold plus 100 bought, less 200, plus 15, less 100 and a 5 gold stake (plus its win) do not leave " + gold;
                    }
                    // If achievement 1 was completed during the run, it adds 1 diamond: 5 - 2 = 3,
                    // or 4 with it.
                    bool isGamblerDone = user.Achievements.Exists(a => a.IdAchievement == 1 && a.IsCompleted);
                    if (user.Diamond != 5 - 2 + (isGamblerDone ? 1 : 0))
                    {
                        return "5 diamonds less the 2 paid for 100 gold do not leave " + user.Diamond;
                    }
                    string log = Loader.TLoggerUnity.GetLastLogLines();
                    return log.Contains("PurchaseItem diamonds_50") && log.Contains("Tapjoy.ShowOffers") ? null : "the store or Tapjoy was not reached";
                }
            }, server =>
            {
                lock (server.State.Lock)
                {
                    TServerUser user = server.State.CreateUser(SystemInfo.deviceUniqueIdentifier, 5);
                    // Yesterday's UTC date with a streak of 1 makes this login the next
                    // consecutive day.
                    user.LastLoginDay = DateTime.UtcNow.Date.AddDays(-1);
                    user.ConsecutiveDaysCount = 1;
                }
            });
        }

        /// <summary>
        /// From the main menu: the achievements and one's detail, the rankings and one's board, the
        /// help, the music off, then quit and Yes.
        /// </summary>
        public static string RunBoards()
        {
            const string menu = "TSceneChooseAvatar";
            // The taps follow the class summary's points: achievements and the first achievement,
            // rankings and a board, help and its close, sound, then quit.
            THost host = new THost { UntilScene = menu, MaxFrames = 1500, FramesAfterUntil = 600 };
            host.Pointers.Add(THostRun.Tap(menu, 165, 34, 30));
            host.Pointers.Add(THostRun.Tap(menu, 224, 309, 60));
            host.Clicks.Add(new TClick { Text = "Close", Frame = 150 });
            host.Pointers.Add(THostRun.Tap(menu, 71, 66, 130));
            host.Pointers.Add(THostRun.Tap(menu, 290, 34, 160));
            host.Clicks.Add(new TClick { Text = "Campaign Complete", Frame = 260 });
            host.Pointers.Add(THostRun.Tap(menu, 71, 66, 260));
            host.Pointers.Add(THostRun.Tap(menu, 71, 66, 290));
            host.Pointers.Add(THostRun.Tap(menu, 614, 27, 320));
            host.Pointers.Add(THostRun.Tap(menu, 173, 106, 350));
            host.Pointers.Add(THostRun.Tap(menu, 103, 34, 380));
            host.Pointers.Add(THostRun.Tap(menu, 40, 34, 410));
            host.Clicks.Add(new TClick { Text = "OK", Frame = 500 });
            return THostRun.Play(host, (server, h) =>
            {
                string output = h.Output.ToString();
                // Each text stands for one dialog that must have been shown: the achievement
                // detail, the rankings button, a board's score, the help text and the quit
                // question.
                foreach (string shown in new[] { "Play Casino 1 Times", "[Campaign Complete]", "Score", "This character is yours", "Are you sure you want to quit application?" })
                {
                    if (!output.Contains(shown))
                    {
                        return "not shown: " + shown;
                    }
                }
                // Both the engine's music flag and the AudioListener pause must be set by the
                // sound icon.
                if (!Canvas.TSoundEngineUnity.IsMusicOff || !AudioListener.pause)
                {
                    return "the music is not off";
                }
                // The quit dialog's OK, queued at frame 500, must have requested the application
                // to quit.
                return Application.isQuitRequested ? null : "Yes did not quit";
            });
        }

        /// <summary>One query packet through the server, as the client sends it; the reply's message.</summary>
        private static TMessage Ask(TGameServer server, TServerUser user, TMessage message)
        {
            // With a single query, cookie 1 on both the packet and the query is enough, and the
            // reply is read at index 0.
            TPaquetQueryList paquet = new TPaquetQueryList();
            paquet.PaquetCookie = 1;
            // The user's id and authentication data let the server accept the packet as this user.
            paquet.UserAuth = new TMsgStructUserAuth(user.UserId, user.AuthenticationData);
            paquet.List = new TList<TQuery>();
            paquet.List.Add(new TQueryMessage { Cookie = 1, Message = message });
            // The packet is serialized in fast binary and compressed before it reaches
            // AnswerQueryQueue; the reply comes back as base64 and is decoded, decompressed and
            // deserialized the same way.
            string answer = server.AnswerQueryQueue(new TCompressor().Compress(TODX.GetSingleton().SerializeFastBinary(paquet)));
            TPaquetResponseList responseList = TODX.GetSingleton().DeserializeFastBinary<TPaquetResponseList>(new TCompressor().DeCompress(Convert.FromBase64String(answer)));
            return responseList.List[0].Message;
        }

        private static TGameServer Server(out TServerUser user, out TServerAvatar avatar)
        {
            TODX odx = TGameODX.Get();
            // Game data is loaded from the Data folder beside the test binaries; each call builds
            // a separate server.
            TGameServer server = new TGameServer(odx, TServerData.Load(odx, Path.Combine(AppContext.BaseDirectory, "Data")), 3001, new TServerLog(-2));
            // The user holds 5 diamonds, as the later asserts expect.
            user = server.State.CreateUser("device-shops", 5);
            avatar = server.State.CreateAvatar(user, 1, "Knight", 2);
            // Fresh equipment with 10 gold and an empty bag gives the gold asserts a known start.
            avatar.Equipment = new TEquipmentOneWeapon();
            avatar.Equipment.Gold = 10;
            avatar.Equipment.Bag = new TList<TEquipmentItem>();
            return server;
        }

        [Fact]
        public void CasinoStakeAndGoldPurchase_NeedWhatTheyCost_TheReelsDecideTheWin()
        {
            TServerUser user;
            TServerAvatar avatar;
            TGameServer server = Server(out user, out avatar);
            // A stake of 20 gold against the 10 held is refused.
            TMessagePlayCasino play = new TMessagePlayCasino { IdAvatar = avatar.Id, Amount = 20 };
            Assert.IsType<TMessageError>(Ask(server, user, play));
            // A diamond stake of 6 against the 5 held is refused too.
            play.IsDiamond = true;
            play.Amount = 6;
            Assert.IsType<TMessageError>(Ask(server, user, play));
            // Neither refusal spent anything.
            Assert.Equal(10, avatar.Equipment.Gold);
            Assert.Equal(5, user.Diamond);

            // The stake of 10 is all the gold, so the gold left afterwards is exactly the win.
            TMessagePlayCasino played = (TMessagePlayCasino)Ask(server, user, new TMessagePlayCasino { IdAvatar = avatar.Id, Amount = 10 });
            TList<TMsgStructCasinoLine> lines = ((TMessageGetCasino)Ask(server, user, new TMessageGetCasino())).LineList;
            TMsgStructCasinoLine x = lines.Find(l => l.Id == played.IdX);
            int ratio = played.IdX == played.IdY && played.IdY == played.IdZ ? x.TripletWin
                : played.IdX == played.IdY || played.IdX == played.IdZ ? x.PairWin
                : played.IdY == played.IdZ ? lines.Find(l => l.Id == played.IdY).PairWin : 0;
            Assert.Equal(ratio, played.WinRatio);
            // Gold went 10 - 10 + 10 × ratio, so a ratio of 0 leaves 0, and the equipment in the
            // reply must agree.
            Assert.Equal(10 * ratio, avatar.Equipment.Gold);
            Assert.Equal(10 * ratio, played.Equipment.Gold);

            // Server action 1: 300 gold for 5 diamonds; then 100 gold for 2, with 0 left: refused.
            TMessageExecuteServerAction buyGold = new TMessageExecuteServerAction { ServerActionId = 1, AvatarIdOrZero = avatar.Id, IdCampaign = 2 };
            Assert.Equal(10 * ratio + 300, ((TMessageExecuteServerAction)Ask(server, user, buyGold)).EquipmentOrNull.Gold);
            buyGold.ServerActionId = 0;
            Assert.IsType<TMessageError>(Ask(server, user, buyGold));
            // The refusal leaves both counts as the first purchase set them.
            Assert.Equal(0, user.Diamond);
            Assert.Equal(10 * ratio + 300, avatar.Equipment.Gold);
        }

        [Fact]
        public void PurchaseAnsweredUnpaid_CreditsNothing_GiftsAndAchievementsCreditOnce()
        {
            TServerUser user;
            TServerAvatar avatar;
            TGameServer server = Server(out user, out avatar);
            // Product 2 answered unpaid is refused, and the 5 diamonds stay.
            Assert.IsType<TMessageError>(Ask(server, user, new TMessageAddProduct { IdProduct = 2, IdCampaign = 2 }));
            Assert.Equal(5, user.Diamond);

            // The gift is put straight into the user's list with id 7; cancelling it once
            // succeeds, and the second cancel finds it gone.
            user.Gifts.Add(new TMsgStructGift { IdUserGift = 7, IdArtifact = TArtifactConst.GOLD, Quantity = 100 });
            Assert.IsType<TMessageCancelUserGift>(Ask(server, user, new TMessageCancelUserGift { UserGiftId = 7 }));
            Assert.IsType<TMessageError>(Ask(server, user, new TMessageCancelUserGift { UserGiftId = 7 }));

            // "Merchant" (id 2): 3 sales for 2 diamonds.
            TMessageSendAchievementValueAsync sale = new TMessageSendAchievementValueAsync { IdAchievement = 2, Value = 1, DailyIndiceOrMinusOne = -1 };
            Ask(server, user, sale);
            Ask(server, user, sale);
            // Two sales are not enough, so nothing is paid yet.
            Assert.Equal(5, user.Diamond);
            Ask(server, user, sale);
            Ask(server, user, sale);
            // The third sale completes the achievement and pays 2 diamonds (5 + 2 = 7); the fourth
            // adds nothing, so the reward is credited once.
            Assert.Equal(7, user.Diamond);
        }
    }
}
