/*
 * Draws and maintains the in-game heads-up display for the selected avatar: XP, life and mana
 * bars, gold and diamonds, a target marker with its life bar, potion slots, skill buttons, active
 * charm icons, level-up and new-skill buttons, an on-screen joystick, a custom mouse cursor and
 * debug overlays. The constructor prepares shared buffers, CreateGUIElements_IFN builds the
 * permanent elements once, and OnUpdate then runs the Draw methods in a fixed order and ends with
 * the GUI manager's own update. Most Draw methods create their elements lazily while exactly one
 * avatar unit is selected and kill them otherwise. They cache the last shown value or a signature
 * string so that elements are rebuilt or re-texted only when something changed. OnUpdate first
 * stores the avatar's current target in the world's client data, and the life and enemy bars read
 * it later in the same frame.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Message.Ressource;

using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.Unit;
using Common.World;
using Common.Helper;
using Common.RealTime;
using UnityEngine;

using Canvas;
using Loader;

using Player;
using Player.OrderTree;
using Player.Avatar;

namespace InGameGUI {
	public partial class TInGameGUI: TSuper, IComparer<TDynamicInfoKey> {
		/// <summary>
		/// One entry per skill button to draw this frame: (clickable, hotkey), icon image, frame
		/// background image (0 for none), a mana number (0 means none, -1 marks a skill the avatar
		/// has not learned) and the click action. DrawSkillButtons fills it and clears it at the
		/// end of each call.
		/// </summary>
		private TList<TQuintupletStruct<TPairStruct<bool,KeyCode>, int /* image */, int /* backgroundImage*/, int /* nb */, Action>> m_ListOfCurrentSkillsToDraw = new TList<TQuintupletStruct<TPairStruct<bool,KeyCode>, int, int, int, Action>>();
		/// <summary>
		/// GUI elements currently shown for the skill buttons, killed together whenever the skill
		/// signature changes.
		/// </summary>
		private TKillableList<TGUIElement> m_GUIElementListForCurrentSkills = new TKillableList<TGUIElement>();
		/// <summary>
		/// Signature of the last drawn skill list, built from the tutorial flags, the modal state
		/// and every field of m_ListOfCurrentSkillsToDraw except the action; a different string
		/// forces a rebuild.
		/// </summary>
		private string m_LastCurrentSkill = string.Empty;
		/// <summary>
		/// One entry per active charm row: background image (0 for none), icon image and remaining
		/// seconds (0 hides the countdown text).
		/// </summary>
		private TList<TTripletStruct<int /* backgroundImage */, int /* image */, int /* seconds */>> m_ListOfCurrentCharmsToDraw = new TList<TTripletStruct<int, int, int>>();
		/// <summary>
		/// GUI elements currently shown for the charm rows, killed together when the charm
		/// signature changes.
		/// </summary>
		private TKillableList<TGUIElement> m_GUIElementListForCurrentCharms = new TKillableList<TGUIElement>();
		/// <summary>
		/// Signature of the last drawn charm list; reset to empty whenever no single avatar is
		/// selected so that the next avatar frame always rebuilds.
		/// </summary>
		private string m_LastCurrentCharm = string.Empty;

		/// <summary>
		/// Public static list whose items get OnUpdateGUI called with this GUI manager every frame;
		/// the constructor clears it, and this class never adds to it.
		/// </summary>
		public static TList<IOnUpdateGUI> ListToDisplay = new TList<IOnUpdateGUI>();		
		/// <summary>
		/// Public static list of command icons paired with the killable that owns them;
		/// DrawCurrentCharms removes pairs whose owner is killed and shows the rest as charm rows,
		/// with an optional countdown.
		/// </summary>
		public static TList<TPair<TKillable, Client.CommandRendering.TCommandIconInGUI>> ListIconToDisplay = new TList<TPair<TKillable, Client.CommandRendering.TCommandIconInGUI>>();
		
		/* http://en.wikipedia.org/wiki/Joystick */
		public const float JoystickRadiusVisualProportion = 0.0666f; 
		/// <summary>
		/// Touch offset, as a fraction of screen height, beyond which the joystick knob is drawn;
		/// also used as a plain 0.1 offset or size in several layout rectangles.
		/// </summary>
		public const float JoystickRadiusProportion = 0.1f; 

		public readonly TSceneWorld Scene;
		/// <summary>
		/// Static avatar info from the constructor; DrawTopBarXPLifeMana uses its ManaIcon for the
		/// mana bar icon.
		/// </summary>
		private Common.Avatar.TAvatarStaticInfo m_AvatarStaticInfo;
		private TDynamicInfo m_DynamicInfo;
		/// <summary>
		/// Gray color transform applied to disabled skill buttons so they show in gray.
		/// </summary>
		private Client.Particle.TColorTransform m_ColorTransformDisabled;

		/// <summary>
		/// Wrapper around the first avatar unit seen selected; it is created once and then used for
		/// the level, characteristics, skill list and the dialogs opened from the HUD.
		/// </summary>
		private TAvatarContainer m_AvatarContainer;
		/// <summary>
		/// Skill categories of the avatar's unit type, loaded once in OnUpdate; DrawSkillButtons
		/// and GetSkillKeyCode walk it, so it must be set before either runs.
		/// </summary>
		private Common.Unit.TBonusAndSkillArray m_BonusAndSkillArray;
		/// <summary>
		/// Scratch list that the order manager fills with the order trees to show as skill buttons;
		/// DrawSkillButtons clears it after each use.
		/// </summary>
		private TList<TOrderTree> m_OpenList;
		/// <summary>
		/// Scratch unit list reused for picking and icon queries; every user clears it right after
		/// use so no stale units carry over.
		/// </summary>
		private TList<TUnit> m_UnitListTemp;

		private TGUIManager m_GUIManager;

		/// <summary>Black bars inside unconventional screens</summary>
		private TKillableList<TGUITexture> m_Bars;
		/// <summary>
		/// Text under the top bar that names a selected non-avatar unit.
		/// </summary>
		private TGUIText m_GUITextBar;
		/// <summary>
		/// Life and mana icons beside their bars, created and killed together with the XP, life and
		/// mana bars.
		/// </summary>
		private TKillableList<TGUIElement> m_GUITextureLifeAndManaIconList;
		private TColor m_BarsColor;
		
		private TKillableList<TGUIElement> m_Potions;
		/// <summary>
		/// Encoded potion counts and flags from the last DrawPotions call; -1 forces a rebuild on
		/// the next avatar frame.
		/// </summary>
		private long m_LastPotionMask;

		private TGUITexture m_MousePointer;
		/// <summary>
		/// Image id currently set on m_MousePointer, compared each frame so SetImage runs only when
		/// the cursor changes.
		/// </summary>
		private int m_LastMousePointer;

		/// <summary>
		/// Last XP value drawn; -1 forces the XP, level text and bar to refresh on the next avatar
		/// frame.
		/// </summary>
		private int m_LastXP;
		private string m_LastLifeText;
		private string m_LastManaText;
		private TGUIText m_GUITextXP;
		private TGUIText m_GUITextLevel;
		private TGUIText m_GUITextLife;
		private TGUIText m_GUITextMana;
		private TGUITexture m_GUITextureBackgroundXP;
		private TGUITexture m_GUITextureBlackXP;
		private TGUITexture m_GUITextureInnerXP;
		private TGUITexture m_GUITextureBackgroundLife;
		private TGUITexture m_GUITextureBlackLife;
		private TGUITexture m_GUITextureInnerLife;
		private TGUITexture m_GUITextureBackgroundMana;
		private TGUITexture m_GUITextureBlackMana;
		private TGUITexture m_GUITextureInnerMana;

		/// <summary>
		/// Last enemy life text shown; the enemy bar's text, colors and width are refreshed only
		/// when the new text differs.
		/// </summary>
		private string m_LastEnemyLifeText;
		private TGUIText m_GUITextEnemyLife;
		private TGUITexture m_GUITextureBackgroundEnemyLife;
		private TGUITexture m_GUITextureBlackEnemyLife;
		private TGUITexture m_GUITextureInnerEnemyLife;
		private TGUITexture m_GUITextureEnemyIcon;
		private TGUITexture m_GUITextureEnemyMarker;


		private TGUITexture m_GUITextureGold;
		private TGUIText m_GUITextGold;
		/// <summary>
		/// Last gold amount drawn, -1 until the first avatar frame so the text is always set once.
		/// </summary>
		private int m_LastGold;
		private TGUITexture m_GUITextureDiamond;
		private TGUIText m_GUITextDiamond;
		/// <summary>
		/// Last diamond count drawn, -1 until the first avatar frame.
		/// </summary>
		private int m_LastDiamond;

		/// <summary>The button that calls the dialog box to level up</summary>
		private TGUIButton m_GUIButtonLevelUp;
		/// <summary>The button that calls the dialog box to choose a new TSkill</summary>
		private TGUIButton m_GUIButtonNewSkill;

		/// <summary>
		/// Defeat text, created once the game has run more than 8 seconds without a single avatar
		/// selected.
		/// </summary>
		private TGUIText m_GUITextDefeat;

		/// <summary>The number of different charms the TAvatar has</summary>
		private int m_NumberOfCurrentCharm;

		/// <summary>
		/// Backpack icon drawn over the menu button; always created and killed together with
		/// m_GUIButtonMenuAndEquipment.
		/// </summary>
		private TGUITexture m_GUITextureBackgroundMenuAndEquipment;
		private TGUIButton m_GUIButtonMenuAndEquipment;
		/// <summary>Mininum time between 2 backbutton pressed on Android. To avoid spamming the same button.</summary>
		private static DateTime m_DateLastAndroidBackButtonPressed = DateTime.UtcNow;
		
		/// <summary>
		/// Game clock text, created only in survival scenes; null otherwise, so OnUpdate skips it.
		/// </summary>
		private TGUIText m_GUITextClock;
		
		/// <summary>
		/// Joystick base texture, created at the joystick center when a touch starts and killed
		/// when touch input ends.
		/// </summary>
		private TGUITexture m_GUITextureJoystick;
		/// <summary>
		/// Joystick knob texture, present only while the touch is farther from the center than the
		/// knob threshold.
		/// </summary>
		private TGUITexture m_GUITextureJoystick2;

		/// <summary>
		/// FPS text, created only for developer users; null otherwise.
		/// </summary>
		private TGUIText m_TextFPSOrNull;
		/// <summary>
		/// Last frame rate shown, so the FPS text is rebuilt only when the rate changes.
		/// </summary>
		private int m_LastFPS;

		public TGUIManager GUIManager {
			get {
				return m_GUIManager;
			}
		}

		/// <summary>
		/// Reusable builder for the charm and skill signature strings, emptied with Remove before
		/// each use to avoid a new allocation every frame.
		/// </summary>
		private StringBuilder m_StringBuilder;

		/// <summary>
		/// Elements to show if InGameDebug.TDebugConfig.GetSingleton().InGamePerf
		/// </summary>
		private TGUIText m_GUITextInGamePerfDebug;
		/// <summary>
		/// Time of the last debug overlay refresh, used to limit the perf view to every 5 seconds
		/// and the alloc view to every second.
		/// </summary>
		private DateTime m_DateLastInGamePerfDebug;
		/// <summary>
		/// Garbage collection counts per generation at the last refresh; the overlay prints how
		/// many collections happened since then.
		/// </summary>
		private int m_PreviousCollectionCount0;
		private int m_PreviousCollectionCount1;
		private int m_PreviousCollectionCount2;

		/// <summary>
		/// Only stores references and allocates buffers; no GUI element exists until
		/// CreateGUIElements_IFN runs. Clearing the static ListToDisplay here drops entries left by
		/// an earlier instance.
		/// </summary>
		public TInGameGUI(TSceneWorld scene, Common.Avatar.TAvatarStaticInfo avatarStaticInfo) {
			m_AvatarStaticInfo = avatarStaticInfo;
			Scene = scene;
			m_ColorTransformDisabled = new Client.Particle.TColorTransformGray();
			m_OpenList = new TList<TOrderTree>();
			m_UnitListTemp = new TList<TUnit>();
			ListToDisplay.Clear();
			m_StringBuilder = new StringBuilder();
			m_GUIManager = new TGUIManager();
		}

		/// <summary>
		/// Called once.
		/// </summary>
		public void CreateGUIElements_IFN() {
			// m_Bars doubles as the created flag: a second call does nothing, and OnUpdate skips
			// all drawing until this has run.
			if(m_Bars==null) {
				m_Bars = new TKillableList<TGUITexture>();
				m_BarsColor = TColor.Black;

				/* Top and bottom bars */
				m_Bars.Add(new TGUITexture(m_GUIManager, THelperRect.Grow(THelperRect.CreateRectNoAssert(0,0,1,TCanvasUnity.ProportionTopBar),1), 0, m_BarsColor));
				// Two black bars across the full width, at the top and bottom of the screen, each
				// grown by 1 so no gap shows at the edges.
				m_Bars.Add(new TGUITexture(m_GUIManager, THelperRect.Grow(THelperRect.CreateRectNoAssert(0,1-TCanvasUnity.ProportionBottomBar,1,TCanvasUnity.ProportionBottomBar),1), 0, m_BarsColor));
				m_GUITextBar = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.42f, 0.12f, 0.15f, 0.04f), 4, string.Empty, false);
				m_GUITextBar.SetCanClickUnder();

				/* Sound button */
				TGUIToggle guiToggle;
				// The sound toggle is not kept in a field; the GUI manager holds it, and its two
				// lambdas read and write the global sound-off flag in inverted form.
				guiToggle = new TGUIToggle(m_GUIManager, THelperRect.SquareCenter(THelperRect.CreateRect(0,0,0.05f,TCanvasUnity.ProportionTopBar)), 1, TConst.GetSingleton().Image.OutGameGUI.SoundOn, TConst.GetSingleton().Image.OutGameGUI.SoundOff, () => !Canvas.TSoundEngineUnity.IsSoundOff, (bool b) => Canvas.TSoundEngineUnity.IsSoundOff = !b);				

				// -1 is not a real XP value, so the first avatar frame always draws the XP bar.
				m_LastXP = -1;


				// Cursor starts transparent so that m_LastMousePointer matches the image the
				// texture is created with.
				m_LastMousePointer = Message.Ressource.TImageConst.Transparent;
				// Cursor texture at depth 10, above the other HUD elements; DrawMouseCursor sets
				// its rectangle and image every frame.
				m_MousePointer = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0,0,JoystickRadiusProportion,JoystickRadiusProportion), /*z=*/10, m_LastMousePointer);
				m_MousePointer.SetIsAttachedToMouse();

				m_Potions = new TKillableList<TGUIElement>();

				/* Clock */
				if(Scene.IsSurvival()==true) {
					// Clock only exists in survival scenes; OnUpdate fills its text each frame
					// with the scheduler's game time.
					m_GUITextClock = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.77f, TCanvasUnity.ProportionTopBar, 0.02f, 0.05f), 4, string.Empty, false, TextAnchor.MiddleLeft);					
				}

				// FPS text is shown only when the stored user details mark a developer account.
				if(TStorageSingleton.GetSingleton().MsgStructUserDetail.IsDev==true) {
					m_TextFPSOrNull = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.9f, JoystickRadiusProportion, JoystickRadiusProportion, 0.05f), 1, "FPS", false);
				}
			}
		}

		/// <summary>
		/// Clears every GUI element through a scene dispatch, then enables the current GUI manager
		/// script again so it is not left off by OnUpdate.
		/// </summary>
		public void Clear() {
			TScene.Dispatch_IFN(true,()=> {
				m_GUIManager.Clear();
			});

			SGUIManagerScript.CurrentGUIManager.enabled = true;
		}

		/// <summary>
		/// Per-frame entry point, which does nothing until CreateGUIElements_IFN has run. The order
		/// below matters: the avatar target is resolved first because DrawTopBarXPLifeMana and
		/// DrawTopBarEnemy read it, and m_GUIManager.OnUpdate runs last so it sees every element
		/// created or changed in this frame.
		/// </summary>
		public void OnUpdate() {
			// The GUI manager script is enabled only while a modal dialog is open; it is written
			// only when its state must change.
			if(SGUIManagerScript.CurrentGUIManager.enabled != (Scene.ModalStack.Count > 0)) {
				SGUIManagerScript.CurrentGUIManager.enabled = Scene.ModalStack.Count > 0;
			}

			// While the script is off, mouse-over-GUI is forced to false so clicks go to the
			// world.
			if(SGUIManagerScript.CurrentGUIManager.enabled == false) {
				THelperGUI.IsMouseOnGUI = false;
			}

			if(m_Bars!=null) {
				// Every Draw method below checks this same selection and shows avatar elements
				// only when it holds exactly one avatar unit.
				TKillableList<TUnit> selectedList = Scene.SelectionManager.SelectedUnitList;

				if(selectedList.Count == 1) {
					if(selectedList[0].UnitType.IsAvatar()) {
						TUnit avatarUnit = selectedList[0];
						// The container is built from the first avatar seen and never replaced, so
						// it keeps following that unit.
						if(m_AvatarContainer == null) {
							m_AvatarContainer = new TAvatarContainer(avatarUnit);
						}
						// Skill categories are loaded once from the unit type cache using the
						// avatar's unit type id; the bool result is not used.
						if(m_BonusAndSkillArray == null) {
							Client.Loader.TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer);
							bool isAvatar = unitTypeCacheElement.GetOrCreateUnitType().IsAvatar(out m_BonusAndSkillArray);
						}

						// Target resolution: an order that carries a unit wins, otherwise the unit
						// in the current state's parameters is used; the avatar itself is never
						// its own target.
						TUnit target = null;
						if(avatarUnit.FirstOrder!=null && avatarUnit.FirstOrder is Common.Unit.TOrderWithUnit) {
							target = (avatarUnit.FirstOrder as Common.Unit.TOrderWithUnit).UnitValue;
						}
						else if(avatarUnit.State!=null && avatarUnit.State.StateParam!=null) {
							target = avatarUnit.State.StateParam.TargetUnitOrNull();
						}
						if(target==avatarUnit) {
							target = null;
						}

						// Written every frame with a single avatar selected, including null, so
						// the marker and enemy bar disappear once the target is gone.
						avatarUnit.World.WorldClientData.AvatarCurrentTarget = target;
					}
				}

				// Each block is timed under its own TPerf label, which the InGamePerf debug
				// overlay lists.
				TPerf.Start("MainScript: UpdatInGameGUI_FPS");
				/* =========== FPS ============ */
				if(m_TextFPSOrNull!=null) {
					// The FPS text is rebuilt only when the integer frame rate changes, keeping
					// string work off most frames.
					if(m_LastFPS != TScene.CurrentScene.FrameRate) {
						m_LastFPS = TScene.CurrentScene.FrameRate;
						m_TextFPSOrNull.SetText("FPS: "+m_LastFPS);
					}
				}
				TPerf.Stop("MainScript: UpdatInGameGUI_FPS");
				TPerf.Start("MainScript: UpdatInGameGUI_Bars");
				/* =========== Bars ============ */
				DrawBars(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_Bars");

				TPerf.Start("MainScript: UpdatInGameGUI_XPLifeMana");
				/* =========== XP LIFE MANA ============ */
				DrawTopBarXPLifeMana(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_XPLifeMana");

				TPerf.Start("MainScript: UpdatInGameGUI_GoldDiamond");
				/* =========== GOLD ============ */
				DrawTopBarGoldDiamond(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_GoldDiamond");

				TPerf.Start("MainScript: UpdatInGameGUI_Enemy");
				/* =========== Enemy ============ */
				DrawTopBarEnemy(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_Enemy");

				// DrawPotions reads m_NumberOfCurrentCharm, which DrawCurrentCharms sets later in
				// this method, so the potion slots use the charm count from the previous frame.
				TPerf.Start("MainScript: UpdatInGameGUI_Potions");
				/* =========== Potions ============ */
				DrawPotions(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_Potions");

				TPerf.Start("MainScript: UpdatInGameGUI_LevelUpNewSkill");
				/* =========== Level Up and new skill button ============ */
				DrawLevelUpNewSkill(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_LevelUpNewSkill");

				TPerf.Start("MainScript: UpdatInGameGUI_Charms");
				/* =========== Charms ============ */
				DrawCurrentCharms(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_Charms");

				// DrawSkillButtons needs m_BonusAndSkillArray and m_AvatarContainer, which the
				// avatar block above creates.
				TPerf.Start("MainScript: UpdatInGameGUI_Skills");
				/* =========== Skills ============ */
				DrawSkillButtons(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_Skills");

				TPerf.Start("MainScript: UpdatInGameGUI_Defeat");
				/* =========== Defeat ============ */
				DrawDefeat(selectedList, Scene.WorldSlave);
				TPerf.Stop("MainScript: UpdatInGameGUI_Defeat");

				TPerf.Start("MainScript: UpdatInGameGUI_MenuAndEquipmentButton");
				/* =========== Menu and Equipment button ============ */
				DrawMenuAndEquipmentButton(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_MenuAndEquipmentButton");

				TPerf.Start("MainScript: UpdatInGameGUI_ListToDisplay");
				/* =========== Avatar Life and Mana text ============ */
				for(int i=0;i<ListToDisplay.Count;i++) {
					// Indexed loop; the list is static and can hold items from any part of the
					// game.
					IOnUpdateGUI iOnUpdateGUI = ListToDisplay[i];
					iOnUpdateGUI.OnUpdateGUI(m_GUIManager);
				}
				TPerf.Stop("MainScript: UpdatInGameGUI_ListToDisplay");

				// Runs every frame, even with the overlays off, because it also switches the
				// allocation logger on or off.
				TPerf.Start("MainScript: UpdatInGameGUI_PerfDebug");
				/* =========== InGamePerfDebug ============ */
				DrawInGamePerfDebug();
				TPerf.Stop("MainScript: UpdatInGameGUI_PerfDebug");

				TPerf.Start("MainScript: UpdatInGameGUI_MouseCursor");
				/* =========== MouseCursor ============ */
				DrawMouseCursor(selectedList);
				TPerf.Stop("MainScript: UpdatInGameGUI_MouseCursor");

				TPerf.Start("MainScript: UpdatInGameGUI_Clock");
				if(m_GUITextClock!=null) {
					// The clock text is rebuilt every frame from the scheduler's game time in
					// seconds, formatted by THelperGameTime and put into a translated "Time: {0}"
					// pattern.
					m_GUITextClock.SetText( TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Time: {0}",THelperGameTime.ConvertGameTimeToString(Scene.WorldSlave.Scheduler.GameTimeInSeconds, true, false)));
				}
				TPerf.Stop("MainScript: UpdatInGameGUI_Clock");

				TPerf.Start("MainScript: UpdatInGameGUI_Arrow");
				// Skipped unless the selection manager is in joystick mode and a touch is present.
				DrawJoystick();
				TPerf.Stop("MainScript: UpdatInGameGUI_Arrow");

				// Must run after every Draw call in this frame so that new, moved and killed
				// elements are processed together.
				TPerf.Start("MainScript: UpdatInGameGUI_GUIManager.OnUpdate");
				/* =========== guiManager ============ */
				m_GUIManager.OnUpdate();
				TPerf.Stop("MainScript: UpdatInGameGUI_GUIManager.OnUpdate");
			}

		}

		/// <summary>
		/// Draws one of three debug overlays, chosen in priority order: the perf table, the
		/// long-frame report, then the allocation report; with none enabled the overlay text is
		/// killed. All three share m_GUITextInGamePerfDebug, which is created on first use.
		/// </summary>
		private void DrawInGamePerfDebug() {
			// The allocation logger is set to the storage log only while allocation details are
			// requested, and reset to null otherwise.
			if(InGameDebug.TDebugConfig.GetSingleton().InGameAllocDetails==true) {
				TSuper.LogAllAllocLogger = Player.TStorageSingleton.GetSingleton().Log;
			}
			else {
				TSuper.LogAllAllocLogger = null;
			}		

			if(InGameDebug.TDebugConfig.GetSingleton().InGamePerf) {
				if(m_GUITextInGamePerfDebug==null) {
					// Dating the last refresh 10 seconds back makes the 5-second check below pass
					// on the very first frame.
					m_DateLastInGamePerfDebug = DateTime.UtcNow.AddSeconds(-10);
					m_GUITextInGamePerfDebug = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.01f, JoystickRadiusProportion, 0.98f, 0.8f), 9, string.Empty, true);
					m_GUITextInGamePerfDebug.SetCanClickUnder();
					m_GUITextInGamePerfDebug.SetColor(TColor.White);			
				}
				// Refreshes at most once every 5 seconds; between refreshes the old text stays on
				// screen.
				if(m_DateLastInGamePerfDebug<DateTime.UtcNow.AddSeconds(-5)) {
					// Collection counts per generation; the line below prints the deltas since the
					// last refresh, generation 2 first, then 1, then 0. Example: 3 gen-0
					// collections since the last refresh with none in the older generations prints
					// "GC Collect 0 0 3".
					int nb0 = GC.CollectionCount(0);
					int nb1 = GC.CollectionCount(1);
					int nb2 = GC.CollectionCount(2);
					// The TPerf results, filtered by the debug panel's filter string; only their
					// first 15 lines are shown.
					string perf = Common.RealTime.TPerf.GetResultAbsoluteAsString(true, InGameDebug.TInGameDebugPanel.GetSingleton().FilterString);

					StringBuilder stringBuilder = new System.Text.StringBuilder();					
					stringBuilder.AppendLine("GC Collect "+(nb2-m_PreviousCollectionCount2)+" "+(nb1-m_PreviousCollectionCount1)+" "+(nb0-m_PreviousCollectionCount0));
					m_PreviousCollectionCount0 = nb0;
					m_PreviousCollectionCount1 = nb1;
					m_PreviousCollectionCount2 = nb2;
					using(System.IO.StringReader reader = new System.IO.StringReader(perf)){
						// Reads 15 lines at most; once the reader runs out of text ReadLine
						// returns null and the remaining iterations add nothing.
						for(int i=0;i<15;i++) {
							string line = reader.ReadLine();
							if(line!=null) {
								stringBuilder.AppendLine(line);
							}
						}

					}
					m_GUITextInGamePerfDebug.SetText(stringBuilder.ToString());
					m_DateLastInGamePerfDebug = DateTime.UtcNow;
				}
			}
			else if(InGameDebug.TDebugConfig.GetSingleton().InGameLongFrames) {
				if(m_GUITextInGamePerfDebug==null) {
					m_GUITextInGamePerfDebug = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.01f, JoystickRadiusProportion, 0.98f, 0.8f), 9, string.Empty, true);
					m_GUITextInGamePerfDebug.SetCanClickUnder();
					m_GUITextInGamePerfDebug.SetColor(TColor.White);
				}
				// The long-frame report is fetched and set every frame, without a refresh
				// interval.
				string txt = Misc.TPerfFrame.LogFrameReport();
				m_GUITextInGamePerfDebug.SetText(txt);
			}
			else if(InGameDebug.TDebugConfig.GetSingleton().InGameAlloc) {
				if(m_GUITextInGamePerfDebug==null) {
					m_GUITextInGamePerfDebug = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.01f, JoystickRadiusProportion, 0.98f, 0.8f), 9, string.Empty, true);
					m_GUITextInGamePerfDebug.SetCanClickUnder();
					m_GUITextInGamePerfDebug.SetColor(TColor.White);
				}
				// Allocation view refreshes once per second, and each refresh drains the counters
				// collected since the last one.
				if(m_DateLastInGamePerfDebug<DateTime.UtcNow.AddSeconds(-1)) {
					int nb0 = GC.CollectionCount(0);
					int nb1 = GC.CollectionCount(1);
					int nb2 = GC.CollectionCount(2);
					StringBuilder stringBuilder = new System.Text.StringBuilder();					
					stringBuilder.AppendLine("GC Collect "+(nb2-m_PreviousCollectionCount2)+" "+(nb1-m_PreviousCollectionCount1)+" "+(nb0-m_PreviousCollectionCount0));
					m_PreviousCollectionCount0 = nb0;
					m_PreviousCollectionCount1 = nb1;
					m_PreviousCollectionCount2 = nb2;

					m_DateLastInGamePerfDebug = DateTime.UtcNow;

					// Merges the per-type counts, under their display names, and the per-string
					// counts into one hit counter while summing the total into nbAlloc.
					TDicoHitCounter<string> dico = new TDicoHitCounter<string>(false, false);
					int nbAlloc = 0;
					// The deltas are read and cleared under the DicoHeap lock, so any counts added
					// in between wait for the next refresh.
					lock(DicoHeap) {
						foreach (var item in DicoHeapDelta.Keys) {
							nbAlloc+=DicoHeapDelta[item];
							dico.Hit(GetDisplayableTypeName(item), DicoHeapDelta[item]);
						}
						foreach (var item in DicoHeapDeltaStr.Keys) {
							nbAlloc+=DicoHeapDeltaStr[item];
							dico.Hit(item, DicoHeapDeltaStr[item]);
						}
						DicoHeapDelta.Clear();
						DicoHeapDeltaStr.Clear();
					}
						stringBuilder.AppendLine("NbAlloc="+nbAlloc);
						// percentageMin is passed as 70 to OutputAsList for both lists below.
						double percentageMin = 70;
						// nbLine is shared by both lists; the first stops after 26 lines, and the
						// second always adds at least one line if it has entries, because its
						// check runs after the append. Example: 10 lines from the first list leave
						// room for 16 from the second.
						int nbLine = 0;
						{
							// The precise per-stack counts are printed first and cleared after
							// printing, under their own lock.
							lock(DicoDeltaPreciseWithStack) {
								if(DicoDeltaPreciseWithStack.Count>0) {								
									List<KeyValuePair<string, double>> list = DicoDeltaPreciseWithStack.OutputAsList(percentageMin);									
									foreach (var item in list) {
										// Keys longer than 80 characters are cut to their first 80
										// so each entry fits on one overlay line.
										if(item.Key.Length>80) {
											stringBuilder.AppendLine(item.Value+": "+item.Key.Substring(0, 80));
										}
										else {
											stringBuilder.AppendLine(item.Value+": "+item.Key);
											
										}
										nbLine++;
										if(nbLine>25)  {
											break;
										}
									}
									DicoDeltaPreciseWithStack.Clear();
								}
							}
						}
						// Second list: the merged type and string counts built above, with the
						// same 80-character cut and the shared line limit.
						List<KeyValuePair<string, double>> list2 = dico.OutputAsList(percentageMin);									
						{
							foreach (var item in list2) {
								if(item.Key.Length>80) {
									stringBuilder.AppendLine(item.Value+": "+item.Key.Substring(0, 80));
								}
								else {
									stringBuilder.AppendLine(item.Value+": "+item.Key);

								}
								nbLine++;
								if(nbLine>25)  {
									break;
								}
							}
						}

					m_GUITextInGamePerfDebug.SetText(stringBuilder.ToString());
				}
			}
			else {
				// With every debug mode off, the overlay text is killed and the field reset, so
				// turning a mode on later creates a fresh text.
				if(m_GUITextInGamePerfDebug != null) {
					m_GUITextInGamePerfDebug.Kill();
					m_GUITextInGamePerfDebug = null;
				}
			}
		}

		/// <summary>
		/// The defeat text appears when the selection is not exactly one avatar and more than 8
		/// seconds of game time have passed; selecting a single avatar again removes it.
		/// </summary>
		private void DrawDefeat(TKillableList<TUnit> selectedList, TWorld world) {
			if(selectedList.Count == 1 && selectedList[0].UnitType.IsAvatar()) {
				if(m_GUITextDefeat != null) {
					m_GUITextDefeat.Kill();
					m_GUITextDefeat = null;
				}
			}
			else {
				// The null check creates the text only once, so the statistic below fires once for
				// each time the text is created.
				if((m_GUITextDefeat == null) && (world.Scheduler.GameTimeInSeconds>8)) {
					m_GUITextDefeat = new TGUIText(m_GUIManager, THelperRect.Grow(THelperRect.CreateRectNoAssert(0,1-TCanvasUnity.ProportionBottomBar,1,TCanvasUnity.ProportionBottomBar),1), /*depth*/1, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Defeat"), false);
					// Reports a "Suicidal" statistic with value 1 through the platform statistics
					// helper.
					Platform.Kongregate.TKongregateStatistics.FireValue("Suicidal", 1);
				}
			}
		}

		/// <summary>
		/// Shows the level-up and new-skill buttons only while m_AvatarContainer is set and wraps a
		/// unit, and each button only while points are left to spend; otherwise both are killed.
		/// </summary>
		private void DrawLevelUpNewSkill(TKillableList<TUnit> selectedList) {
			if(m_AvatarContainer!=null && m_AvatarContainer.IsUnit()) {
				// Level-up is offered while the current level exceeds the number of level values
				// already increased. Example: level 4 with 3 increases shows the button.
				if(m_AvatarContainer.Level>m_AvatarContainer.Caracteristics.LevelValuesAlreadyIncreased()) {
					if(m_GUIButtonLevelUp==null) {
						// The button only opens the level-up dialog; once the dialog brings the
						// counts level, the next frame kills the button.
						m_GUIButtonLevelUp = new TGUIButton(m_GUIManager, THelperRect.CreateSquare(0.01f,0.67f,0.15f,1), 1, TConst.GetSingleton().Image.Unit.LevelUpIcon, () => {
							new Controls.TLevelUpDialog(Scene, m_AvatarContainer);						
						});
					}
				}
				else {
					if(m_GUIButtonLevelUp!=null) {
						m_GUIButtonLevelUp.Kill();
						m_GUIButtonLevelUp = null;
					}
				}

				// Skill points available are the smaller of the level and the total skill levels
				// possible. Example: level 5 with 3 possible and 2 already spent gives min(5,3)=3
				// > 2, so the button shows.
				if(Math.Min(m_AvatarContainer.Level, m_AvatarContainer.TotalSkillLevelPossible(TLoaderSingleton.GetSingleton().RessourceLoader))>m_AvatarContainer.Caracteristics.SkillValuesAlreadyIncreased(true)) {
					if(m_GUIButtonNewSkill==null) {
						m_GUIButtonNewSkill = new TGUIButton(m_GUIManager, THelperRect.CreateSquare(0.01f,0.5f,0.15f,1), 1, TConst.GetSingleton().Image.Unit.NewSkillIcon, () => {
							new Controls.TNewSkillDialog(Scene, m_AvatarContainer);						
						});
					}
				}
				else {
					if(m_GUIButtonNewSkill!=null) {
						m_GUIButtonNewSkill.Kill();
						m_GUIButtonNewSkill = null;
					}
				}
			}
			else {
				if(m_GUIButtonLevelUp!=null) {
					m_GUIButtonLevelUp.Kill();
					m_GUIButtonLevelUp = null;
				}
				if(m_GUIButtonNewSkill!=null) {
					m_GUIButtonNewSkill.Kill();
					m_GUIButtonNewSkill = null;
				}

			}
		}

		/// <summary>
		/// Lists the active charms and command icons as rows at the upper left. The list is rebuilt
		/// every frame, but GUI elements are recreated only when its signature string changes, for
		/// example when a countdown crosses a whole second.
		/// </summary>
		private void DrawCurrentCharms(TKillableList<TUnit> selectedList) {
			if(selectedList.Count == 1) {
				if(selectedList[0].UnitType.IsAvatar()) {
					TUnit avatarUnit = selectedList[0];
					// Skills whose state of unit is running come first, each with its ending time
					// rounded up to whole seconds.
					m_ListOfCurrentCharmsToDraw.Clear();
					{
						TList<TSkill> skillList = avatarUnit.UnitType.SkillListOrNull(avatarUnit);
						for(int i=0;i<skillList.Count;i++) {
							TSkill skill = skillList[i];							
							double endingDateInSeconds;
							// IsRunning reports through endingDateInSeconds the value shown as the
							// countdown.
							if(skill.StateOfUnit.IsRunning(skill, avatarUnit, out endingDateInSeconds)==true) {
								m_ListOfCurrentCharmsToDraw.Add(new TTripletStruct<int, int, int>(skill.BackgroundIcon, skill.Icon, (int)Math.Ceiling(endingDateInSeconds)));
							}
						}
					}

					// Removes one killed pair per pass and restarts the scan after each removal,
					// because removing shifts the indices of the list being walked.
					bool hasChanged = true;
					while(hasChanged==true) {
						hasChanged = false;
						for(int i=0;i<ListIconToDisplay.Count;i++) {
							TPair<TKillable, Client.CommandRendering.TCommandIconInGUI> item = ListIconToDisplay[i];
							if(item.First.Killed==true) {
								ListIconToDisplay.Remove(item);
								hasChanged = true;
								break;
							}
						}
					}
					for(int i=0;i<ListIconToDisplay.Count;i++) {
						TPair<TKillable, Client.CommandRendering.TCommandIconInGUI> item = ListIconToDisplay[i];
						// Countdown is left at 0 (no text) unless the icon asks for it. Remaining
						// = ceil(max(0, CountdownStart - (now - GameTimeStart))); example: a 30 s
						// icon started at 100 s with game time now 112.4 s shows ceil(17.6) = 18.
						int second = 0;
						if(item.Second.DisplayCountdown==true) {
							second = (int)Math.Ceiling(Math.Max(0,item.Second.CountdownStart-(avatarUnit.World.Scheduler.GameTimeInSeconds-item.Second.GameTimeStart)));
						}
						// Icons get background 0, so no frame texture is drawn behind them.
						m_ListOfCurrentCharmsToDraw.Add(new TTripletStruct<int, int, int>(0, item.Second.Image,second));
					}


					// Signature: for every row, background_icon_seconds, appended without a
					// separator between rows.
					m_StringBuilder.Remove(0,m_StringBuilder.Length);
					for(int i=0;i<m_ListOfCurrentCharmsToDraw.Count;i++) {
						TTripletStruct<int, int, int> item =  m_ListOfCurrentCharmsToDraw[i];
						m_StringBuilder.Append(item.First);
						m_StringBuilder.Append("_");
						m_StringBuilder.Append(item.Second);
						m_StringBuilder.Append("_");
						m_StringBuilder.Append(item.Third);
					}
					string currentCharm = m_StringBuilder.ToString();
					if(currentCharm != m_LastCurrentCharm) {
						m_LastCurrentCharm = currentCharm;

						// All old charm elements are killed before the new rows are built, so
						// stale rows never remain.
						m_GUIElementListForCurrentCharms.KillAllElements();

						// m_NumberOfCurrentCharm counts every row, both skills and icons;
						// DrawPotions uses it to block the damage and armor potions at 3 or more.
						m_NumberOfCurrentCharm = 0;
						// Rows step down by 0.055 of the screen from 0.07, so the third row starts
						// at 0.07+2*0.055 = 0.18.
						int nbLine=0;
						for(int i=0;i<m_ListOfCurrentCharmsToDraw.Count;i++) {
							TTripletStruct<int, int, int> item = m_ListOfCurrentCharmsToDraw[i];
							m_NumberOfCurrentCharm++;
							if(item.First!=0) {
								// The frame is drawn at depth 1, below the icon at depth 2, and
								// only when the entry has a background.
								m_GUIElementListForCurrentCharms.Add(new TGUITexture(m_GUIManager, THelperRect.CreateSquare(0.01f, 0.07f+nbLine*0.055f,0.05f,1), 1, item.First));
							}
							m_GUIElementListForCurrentCharms.Add(new TGUITexture(m_GUIManager, THelperRect.CreateSquare(0.01f, 0.07f+nbLine*0.055f, 0.05f, 1), 2, item.Second));
							// A countdown text appears only for a positive number of seconds, to
							// the right of the icon.
							if(item.Third>0) {
								m_GUIElementListForCurrentCharms.Add(new TGUIText(m_GUIManager, THelperRect.CreateSquare(0.07f, 0.07f+nbLine*0.055f, 0.05f, 1), 1, item.Third.ToString(CultureInfo.InvariantCulture), false, TextAnchor.MiddleLeft));
							}
							nbLine++;
						}								
					}
				}
				else {	
					// Not an avatar: rows are removed and the signature reset so the next avatar
					// frame rebuilds.
					m_GUIElementListForCurrentCharms.KillAllElements();
					m_NumberOfCurrentCharm = 0;

					m_LastCurrentCharm = string.Empty;
				}
			}
			else {
				m_GUIElementListForCurrentCharms.KillAllElements();
				m_NumberOfCurrentCharm = 0;
				m_LastCurrentCharm = string.Empty;
			}
		}

		/// <summary>
		/// Draws the virtual joystick while joystick mode is on and the screen is touched: a base
		/// at the joystick center and, once the touch is far enough from it, a smaller knob pushed
		/// along the touch direction.
		/// </summary>
		private void DrawJoystick() {
			if(Scene.SelectionManager.IsJoystick && Input.touchCount > 0) {
				Vector2 joystick;
				joystick.x = Input.GetTouch(0).position.x;
				// Touch positions have their origin at the bottom of the screen while the GUI
				// rectangles here start at the top, so y is flipped.
				joystick.y = Screen.height - Input.GetTouch(0).position.y;

				// Base radius is 0.0666 of screen height; on a 1000-pixel-high screen that is 66.6
				// pixels, so the base is 133.2 pixels square.
				float radius = (float)Screen.height * JoystickRadiusVisualProportion;

				{
					// The base is created once at the center of that moment and is not moved while
					// the touch lasts.
					Rect rect = new Rect(Scene.SelectionManager.JoystickCenter.x-radius, Scene.SelectionManager.JoystickCenter.y-radius, radius*2, radius*2);
					if(m_GUITextureJoystick==null) {
						m_GUITextureJoystick = new TGUITexture(GUIManager, rect, 3, TConst.GetSingleton().Image.Unit.XPIcon);
					}
				}						
				// Offset from the joystick center to the touch, in the same top-left coordinates
				// as the center.
				TVector2D_F joystickCenterToTouch = new TVector2D_F(joystick.x-Scene.SelectionManager.JoystickCenter.x, joystick.y-Scene.SelectionManager.JoystickCenter.y);
				// The knob appears only when Norme1 of the offset exceeds 0.1 of screen height,
				// 100 pixels on a 1000-pixel-high screen; nearer touches remove it.
				if(joystickCenterToTouch.Norme1()>(float)Screen.height * JoystickRadiusProportion) {
					// After normalizing, the knob center sits one base radius from the center
					// along the touch direction, and the knob is one radius wide.
					joystickCenterToTouch = joystickCenterToTouch.Normalize();
					Rect rect = new Rect((radius)*joystickCenterToTouch.X+Scene.SelectionManager.JoystickCenter.x-0.5f*radius, (radius)*joystickCenterToTouch.Y+Scene.SelectionManager.JoystickCenter.y-0.5f*radius, radius, radius);
					if(m_GUITextureJoystick2==null) {
						m_GUITextureJoystick2 = new TGUITexture(GUIManager, rect, 4, TConst.GetSingleton().Image.Unit.XPIcon);
					}
					else {
						m_GUITextureJoystick2.SetRect(rect);						
					}
				}
				else {
					// Touch back inside the threshold: the knob is removed while the base stays.
					if(m_GUITextureJoystick2!=null) {
						m_GUITextureJoystick2.Kill();
						m_GUITextureJoystick2 = null;
					}
				}
			}
			else {
				// Joystick mode off or no touch: both textures are killed so the next touch
				// rebuilds them at the new center.
				if(m_GUITextureJoystick!=null) {
					m_GUITextureJoystick.Kill();
					m_GUITextureJoystick = null;
				}
				if(m_GUITextureJoystick2!=null) {
					m_GUITextureJoystick2.Kill();
					m_GUITextureJoystick2 = null;
				}
			}
		}

		/// <summary>
		/// Picks the cursor image and keeps the cursor texture centered on the mouse each frame.
		/// The image stays transparent without a mouse, off the ground, or while the system cursor
		/// is visible.
		/// </summary>
		private void DrawMouseCursor(TKillableList<TUnit> selectedList) {
			bool isInGround;
			// isInGround tells whether the pick hit the ground; the picked position is handed to
			// the order tree below.
			TVector2D pickedPositionOrNull = Scene.PickedPosition(out isInGround);

			// Transparent by default, which is the result of the two empty branches below.
			int cursorIdVer = Message.Ressource.TImageConst.Transparent;
			// The effect id returned by the order tree is not used further in this method.
			int fxIdVerNull = 0;

			if(THelperGUI.HasMouse()==false) {
			}
			else if(isInGround==false) {
			}
			else if(Screen.showCursor==false) {
				cursorIdVer = Message.Ressource.TImageConst.Transparent;
				// With an active order tree and one selected unit, the order tree picks the cursor
				// from the unit under the mouse; otherwise the plain arrow is used.
				if(Scene.OrderManager.CurrentOrderTree!=null && selectedList.Count==1) {
					TUnit unitPicked = null;
					// Fills the scratch list with the units under the mouse; the last one that is
					// shootable or usable and visible to the player wins.
					Scene.FillPickedUnitList(m_UnitListTemp);
					if(m_UnitListTemp.Count>0) {
						for(int i=0;i<m_UnitListTemp.Count;i++) {
							TUnit unit = m_UnitListTemp[i];
							if(unit.UnitType.IsShootable || unit.UnitType.IsUsable) {
								if(unit.UnitClientData.IsVisibleForPlayer(true)) {
									unitPicked = unit;
								}
							}
						}
					}
					// Cleared right away because m_UnitListTemp is shared with DrawSkillButtons.
					m_UnitListTemp.Clear();

					cursorIdVer = Scene.OrderManager.CurrentOrderTree.GetMouseCursorIdVer(selectedList, unitPicked, pickedPositionOrNull, TLoaderSingleton.GetSingleton().RessourceLoader, out fxIdVerNull);
				}
				else {
					fxIdVerNull = 0;
					cursorIdVer = TConst.GetSingleton().Image.Mouse.CursorArrow;
				}
			}

			// SetImage is called only when the cursor image changes.
			if(m_LastMousePointer != cursorIdVer) {
				m_LastMousePointer = cursorIdVer;
				m_MousePointer.SetImage(cursorIdVer);
			}

			// Half size in pixels: the cursor is a 40-by-40 pixel square centered on the mouse.
			float proportionMouse = 20;
			// Mouse y has its origin at the bottom of the screen, so it is flipped to the
			// top-origin GUI space like the joystick.
			Rect rectMouse = new Rect((float)Input.mousePosition.x-proportionMouse, (float)Screen.height-(float)Input.mousePosition.y-proportionMouse, 2*proportionMouse, 2*proportionMouse);
			m_MousePointer.SetRect(rectMouse);
		}

		/// <summary>
		/// Builds four potion slots (life, energy, damage, armor) in the bottom left corner with
		/// hotkeys 1 to 4. Counts and flags are packed into one mask and the slots are rebuilt only
		/// when the mask changes.
		/// </summary>
		private void DrawPotions(TKillableList<TUnit> selectedList) {
			if(selectedList.Count == 1) {
				if(selectedList[0].UnitType.IsAvatar()) {
					TUnit avatarUnit = selectedList[0];
					int count0 = 0;
					int count1  = 0;
					int count2  = 0;
					int count3  = 0;
					// Sums the quantity of every bag item per flask type, so several stacks of the
					// same potion add up.
					TList<TEquipmentItem> list = THelperAvatar.GetEquipment(avatarUnit).CurrentBag();
					for(int n=0;n<list.Count;n++) {
						TEquipmentItem equipmentItem  = list[n];
						if(equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.LIFE_FLASK) {
							count0+=equipmentItem.Quantity;
						}
						else if(equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.MANA_FLASK) {
							count1+=equipmentItem.Quantity;
						}
						else if(equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.DAMAGE_FLASK) {
							count2+=equipmentItem.Quantity;
						}
						else if(equipmentItem.ArtifactInstance.IdArtifact==TArtifactConst.ARMOR_FLASK) {
							count3+=equipmentItem.Quantity;
						}
					}

					TArtifact potionLife = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.LIFE_FLASK);
					TArtifact potionMana = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.MANA_FLASK);
					TArtifact potionPower = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.DAMAGE_FLASK);
					TArtifact potionArmor = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.ARMOR_FLASK);
					// Each count gets its own decimal range: mana times 1000, damage times a
					// million, armor times a billion and life times a trillion. Example: 2 life
					// and 3 mana flasks give 2,000,000,003,000.
					long mask = 1000*count1+1000000*count2+1000000000*count3+1000000000000*count0;
					// The flags below use the three lowest digits (1, 2, 4, 8, 32, 64, 128); they
					// stay below 1000 and so do not mix with the counts. Example: 3 mana flasks
					// with a useless life potion give 3001.
					if(potionLife.IsUseless(avatarUnit)) {
						mask++;
					}
					if(potionMana.IsUseless(avatarUnit)) {
						mask+=2;
					}
					// Damage and armor slots are also marked when 3 or more charm rows are
					// showing, so their buttons become plain images.
					if(potionPower.IsUseless(avatarUnit) || m_NumberOfCurrentCharm>=3) {
						mask+=4;
					}
					if(potionArmor.IsUseless(avatarUnit) || m_NumberOfCurrentCharm>=3) {
						mask+=8;
					}

					// Tutorial states and the modal state are in the mask because they change
					// which tip is shown and whether it is shown.
					if(Controls.Help.TTutorialTip.IsCancelled("PageInGame", 2) == true) {
						mask+=32;
					}
					if(Controls.Help.TTutorialTip.IsCancelled("PageInGame", 3) == true) {
						mask+=64;
					}
					if(Scene.ModalStack.Count>0) {
						mask+=128;
					}
					// Any change kills all potion elements and lays the four slots out again.
					if(mask != m_LastPotionMask) {
						m_LastPotionMask = mask;

						m_Potions.KillAllElements();

						// First slot at the bottom left; each following slot moves right by one
						// slot width.
						Rect rect = THelperRect.CreateSquare(0,0.86f,0.14f,1);
						// rect2 collects the union of the four slots for the tutorial tip's target
						// area.
						Rect rect2 = rect;

						// Damage and armor receive the 3-charm flag as an extra reason to disable
						// them; life and energy never do.
						DrawPotion(avatarUnit, potionLife, rect, count0, KeyCode.Alpha1, "Life", false);
						rect = THelperRect.Translate(rect, new Vector2(rect.width, 0));
						rect2 = THelperRect.Merge(rect2, rect);
						DrawPotion(avatarUnit, potionMana, rect, count1, KeyCode.Alpha2, "Energy", false);
						rect = THelperRect.Translate(rect, new Vector2(rect.width, 0));
						rect2 = THelperRect.Merge(rect2, rect);
						DrawPotion(avatarUnit, potionPower, rect, count2, KeyCode.Alpha3, "Damage", m_NumberOfCurrentCharm>=3);
						rect = THelperRect.Translate(rect, new Vector2(rect.width, 0));
						rect2 = THelperRect.Merge(rect2, rect);
						DrawPotion(avatarUnit, potionArmor, rect, count3, KeyCode.Alpha4, "Armor", m_NumberOfCurrentCharm>=3);
						// The "drink potion" tip appears only with no modal dialog open.
						if(Scene.ModalStack.Count == 0) {
							m_Potions.AddRange(Controls.Help.TTutorialTip.CreateGUIElementList(rect2, "Click here to drink potion","PageInGame", 3, true, m_GUIManager, 5.0f));
						}						
					}
				}
				else {
					// Mask reset to -1 so that selecting an avatar again always rebuilds the
					// slots.
					m_Potions.KillAllElements();
					m_LastPotionMask = -1;
				}
			}
			else {
				m_Potions.KillAllElements();
				m_LastPotionMask = -1;
			}
		}

		/// <summary>
		/// Adds one potion slot to m_Potions in one of three forms: a drink button when potions are
		/// held and usable, a buy button when none are held, or a plain frame when potions are held
		/// but unusable. The label and the count text are added in every case.
		/// </summary>
		private void DrawPotion(TUnit avatarUnit, TArtifact artifact, Rect rect, int nb, KeyCode keyCode, string textToTranslate, bool additionalIsUseless) {
			Rect rect1;
			// The square part of rect holds the slot; the leftover in rect1 is not used.
			Rect rectSquared = THelperRect.SubRectSquaredLeft(rect, out rect1);
			// The potion image is 80% of the square, shifted right by 0.1 of its width.
			Rect rectSquaredSmall = THelperRect.SubRect(rectSquared, JoystickRadiusProportion,0,0.8f,0.8f);

			if(nb>0 && !artifact.IsUseless(avatarUnit) && !additionalIsUseless) {
				// Hotkey and click both cancel the potion tutorial tip and activate the artifact
				// on the avatar at its own position.
				m_Potions.Add(new TGUIButton(m_GUIManager, rectSquared, 1, TConst.GetSingleton().Image.InGameGUI.EmptyArtifactSlot, keyCode,
				() => {
					Controls.Help.TTutorialTip.Cancel_IFN("PageInGame", 3);
					artifact.OnActivateOnClient(avatarUnit, TLoaderSingleton.GetSingleton().RessourceLoader, avatarUnit, avatarUnit.Position2D);

					// A potion that launches a charm also gets a GUI icon that counts down the
					// charm's duration, shown in DrawCurrentCharms.
					if(artifact is UnitTemplate.ArtifactType.TArtifactPotion) {
						if((artifact as UnitTemplate.ArtifactType.TArtifactPotion).ActionOnAvatar is UnitTemplate.Common.TActionOnUnit_LaunchCharm) {
							TCharmType charm = ((artifact as UnitTemplate.ArtifactType.TArtifactPotion).ActionOnAvatar as UnitTemplate.Common.TActionOnUnit_LaunchCharm).CharmType;
							// CountdownStart is the charm duration and GameTimeStart the current
							// game time, the two values DrawCurrentCharms uses to work out the
							// seconds left.
							Client.CommandRendering.TCommandIconInGUI icon = new Client.CommandRendering.TCommandIconInGUI();
							icon.Image = artifact.IdImageVer;
							icon.DisplayCountdown = true;
							icon.CountdownStart = charm.DurationInSeconds;
							icon.GameTimeStart = avatarUnit.World.Scheduler.GameTimeInSeconds;
							// The icon runs concurrently with a wait of the charm duration, so the
							// command lasts as long as the charm.
							Common.CommandBase.TCommandConcurrent cc = new Common.CommandBase.TCommandConcurrent(new Common.CommandBase.TCommand[] { new Common.CommandBase.TCommandWait(charm.DurationInSeconds), icon });
							avatarUnit.World.WorldClientData.PlayFX_IFP(cc, avatarUnit.Position2D, new TVector2D(1,0), 1, new TVector2D(1,1), avatarUnit.People, false);
						}

						// Reported as a "Drunk Potions" statistic for every potion drunk through
						// this button, charm or not.
						Platform.Kongregate.TKongregateStatistics.FireValue("Drunk Potions", 1);
					}
				}));
				m_Potions.Add(new TGUITexture(m_GUIManager, rectSquaredSmall, 2, artifact.IdImageVerOnGround));
			}
			else if(nb==0) {
				// With no potions held, the button opens the buy dialog for this potion instead.
				m_Potions.Add(new TGUIButton(m_GUIManager, rectSquared, 1, TConst.GetSingleton().Image.InGameGUI.EmptyArtifactSlot, keyCode,
				() => {
					Controls.Help.TTutorialTip.Cancel_IFN("PageInGame", 3);
					new Controls.Avatar.TBuyPotionDialog(TScene.CurrentScene, m_AvatarContainer, artifact);
				}));
				m_Potions.Add(new TGUITexture(m_GUIManager, rectSquaredSmall, 2, artifact.IdImageVerOnGround));
			}
			else {
				// Potions held but useless or blocked: only the frame and image, without a button,
				// so neither click nor hotkey does anything.
				m_Potions.Add(new TGUITexture(m_GUIManager, rectSquared, 1, TConst.GetSingleton().Image.InGameGUI.EmptyArtifactSlot));
				m_Potions.Add(new TGUITexture(m_GUIManager, rectSquaredSmall, 2, artifact.IdImageVerOnGround));
			}
			// The translated label sits in the lower 40% of the square in half-transparent white.
			TGUIText guiText = new TGUIText(m_GUIManager, THelperRect.SubRect(rectSquared,0,0.6f,1,0.4f), 3, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,textToTranslate),true);
			guiText.SetColor(TColor.FromArgb(128,255,255,255));
			m_Potions.Add(guiText);
			// The count goes in the upper left quarter and is shown even when it is 0.
			m_Potions.Add(new TGUIText(m_GUIManager, THelperRect.SubRect(rectSquared,0,0,0.5f,0.5f), 3, nb.ToString(), false));
		}

		/// <summary>
		/// Shows the backpack button at the bottom center while a single avatar is selected; Space,
		/// a click or an Android menu, back or home key opens the avatar sheet.
		/// </summary>
		private void DrawMenuAndEquipmentButton(TKillableList<TUnit> selectedList) {
			if(selectedList.Count == 1) {
				if(selectedList[0].UnitType.IsAvatar()) {
					if(m_GUIButtonMenuAndEquipment==null) {
						// Centered square at the bottom of the screen, in the same 0.14-high band
						// as the potions and skills.
						Rect rect = THelperRect.SquareCenter(THelperRect.CreateRectNoAssert(0,0.86f,1,0.14f));

						m_GUIButtonMenuAndEquipment = new TGUIButton(m_GUIManager, rect, 1, TConst.GetSingleton().Image.OutGameGUI.ArtifactCommonBackground, KeyCode.Space,
						() => {
							new Controls.TAvatarSheetDialog(Scene, m_AvatarContainer);
						});
						// The backpack icon is drawn at depth 2, above the button.
						m_GUITextureBackgroundMenuAndEquipment = new TGUITexture(m_GUIManager, rect, 2, TConst.GetSingleton().Image.Unit.BackPackIcon);
					}
					// Android Menu or Back button
					if(Application.platform == RuntimePlatform.Android && Scene.ModalStack.Count == 0) {
						// GetKey is true on every frame the key is held, so the 0.3-second gap
						// below is what keeps a single press from opening several sheets.
						if(Input.GetKey(KeyCode.Menu) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home)) {
							// The timestamp is static, so the gap holds across instances of this
							// class.
							if(m_DateLastAndroidBackButtonPressed < DateTime.UtcNow.AddSeconds(-0.3)) {
								m_DateLastAndroidBackButtonPressed = DateTime.UtcNow;
								new Controls.TAvatarSheetDialog(Scene, m_AvatarContainer);
							}
						}
					}
					// While any dialog is open the timestamp keeps moving forward, so a key still
					// held when the dialog closes waits 0.3 s before reopening the sheet.
					if(Scene.ModalStack.Count > 0) {
						m_DateLastAndroidBackButtonPressed = DateTime.UtcNow;
					}
				}
				else {
					// The button and its icon are always killed together, so checking the button
					// is enough.
					if(m_GUIButtonMenuAndEquipment!=null) {
						m_GUIButtonMenuAndEquipment.Kill();
						m_GUIButtonMenuAndEquipment = null;

						m_GUITextureBackgroundMenuAndEquipment.Kill();
						m_GUITextureBackgroundMenuAndEquipment = null;
					}
				}
			}
			else {
				if(m_GUIButtonMenuAndEquipment!=null) {
					m_GUIButtonMenuAndEquipment.Kill();
					m_GUIButtonMenuAndEquipment = null;

					m_GUITextureBackgroundMenuAndEquipment.Kill();
					m_GUITextureBackgroundMenuAndEquipment = null;
				}
			}
		}

		/// <summary>
		/// Draws a marker over the avatar's current target and, when the avatar's state needs a
		/// random roll against a target with hit points, a life bar for that target below the
		/// avatar's own bars. Each part is killed when its flag stays false this frame.
		/// </summary>
		private void DrawTopBarEnemy(TKillableList<TUnit> selectedList) {
			bool hasGUIEnemy = false;
			bool hasMarker = false;

			if(selectedList.Count == 1) {
				if(selectedList[0].UnitType.IsAvatar()) {
					TUnit avatarUnit = selectedList[0];
					// Reads the target stored by OnUpdate earlier in this frame.
					if(avatarUnit.World.WorldClientData.AvatarCurrentTarget!=null) {
						TUnit unitEnemy = avatarUnit.World.WorldClientData.AvatarCurrentTarget;
						// The marker is created once and then only moved each frame.
						if(m_GUITextureEnemyMarker==null) {
							m_GUITextureEnemyMarker = new TGUITexture(m_GUIManager, THelperRect.CreateSquare(0, 0, 0.7f, 1), /*depth*/ 2, TConst.GetSingleton().Image.InGameGUI.AvatarCurrentTarget);
							m_GUITextureEnemyMarker.SetCanClickUnder();
						}
						// The target's world position is projected to screen coordinates and
						// converted into screen proportions, centering a 0.12-wide square on it.
						TVector2D p = Scene.View.ProjectionMatrix.Multiply(unitEnemy.Position2D);
						m_GUITextureEnemyMarker.SetRect(THelperRect.SquareCenter(THelperRect.CreateRect(THelperRect.ToWidthProportion((float)p.X)-0.06f, TCanvasUnity.ProportionTopBar+THelperRect.ToHeightProportion((float)p.Y)-0.06f-JoystickRadiusProportion, 0.12f, 0.12f)));
						hasMarker = true;

						if(Common.Helper.THelperPV.HasPV(unitEnemy)) {
							// The life bar needs the avatar's random roll, which only states whose
							// type sets RandomNeeded provide.
							if(avatarUnit.State != null && avatarUnit.State.StateType.RandomNeeded) {
								hasGUIEnemy = true;

								// The icon, background, black, inner and text elements are created
								// together, keyed on the background texture.
								if(m_GUITextureBackgroundEnemyLife==null) {
									m_GUITextureEnemyIcon = new TGUITexture(m_GUIManager, THelperRect.CreateSquare(0.39f, 0.07f, 0.05f, 1), /*depth*/ 4, TConst.GetSingleton().Image.Unit.EnemyIcon);
									m_GUITextureEnemyIcon.SetCanClickUnder();
		
									m_GUITextureBackgroundEnemyLife = new TGUITexture(m_GUIManager, THelperRect.Grow(THelperRect.CreateRect(0.44f, 0.075f, 0.14f, 0.04f),1), /*depth*/ 5, TColor.Purple);
									m_GUITextureBackgroundEnemyLife.SetCanClickUnder();
									m_GUITextureBlackEnemyLife = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.44f, 0.075f, 0.14f, 0.04f), /*depth*/ 6, TColor.Black);
									m_GUITextureBlackEnemyLife.SetCanClickUnder();
									m_GUITextureInnerEnemyLife = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.44f, 0.075f, 0.14f, 0.04f), /*depth*/ 7, TColor.Purple);
									m_GUITextureInnerEnemyLife.SetCanClickUnder();
									m_GUITextEnemyLife = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.44f, 0.075f, 0.14f, 0.04f), /*depth*/ 8, string.Empty, false);
									m_GUITextEnemyLife.SetCanClickUnder();
									m_LastEnemyLifeText = string.Empty;
								}

								double percentage;
								byte r,g,b;
								THelperPV.CalculatePVColor(unitEnemy, out percentage, out r, out g, out b);

								string enemylife;
								// Uses the avatar's current roll and agility to tell whether the
								// next hit on the target lands; a miss replaces the life numbers
								// with the translated "miss".
								if(unitEnemy.UnitType.IsDamageDone(avatarUnit, avatarUnit.UnitType.RetrieveAgilityOrMinusOne(avatarUnit), unitEnemy, avatarUnit.State.RandomIntBetweenZeroAnd99, null)) {
									enemylife = THelperPV.GetPV(unitEnemy)+"/"+THelperPV.GetPVMax(unitEnemy);
								}
								else {
									enemylife = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"miss");
								}
								// Colors and bar width are refreshed only when the text changes,
								// which also happens when the hit points change.
								if(enemylife!=m_LastEnemyLifeText) {
									m_LastEnemyLifeText = enemylife;

									m_GUITextEnemyLife.SetText(m_LastEnemyLifeText);

									m_GUITextureBackgroundEnemyLife.SetColor(TColor.FromArgb(255,r,g,b));
									m_GUITextureInnerEnemyLife.SetColor(TColor.FromArgb(255,r,g,b));
									// Inner bar width = hit points / max hit points of the black
									// bar. Example: 30/120 gives a quarter-width bar.
									m_GUITextureInnerEnemyLife.SetRect(THelperRect.SubRect(m_GUITextureBlackEnemyLife.Rect, 0, 0, THelperPV.GetPV(unitEnemy)/(float)THelperPV.GetPVMax(unitEnemy),1));
								}
							}
						}
					}
				}
			}

			// Without a bar this frame, the textures are killed; the text is only emptied and its
			// cache reset.
			if(hasGUIEnemy==false) {
				if(m_GUITextureBackgroundEnemyLife!=null) {
					m_GUITextureBackgroundEnemyLife.Kill();
					m_GUITextureBackgroundEnemyLife = null;

					m_GUITextureBlackEnemyLife.Kill();
					m_GUITextureBlackEnemyLife = null;

					m_GUITextureInnerEnemyLife.Kill();
					m_GUITextureInnerEnemyLife = null;

					m_GUITextureEnemyIcon.Kill();
					m_GUITextureEnemyIcon = null;

					m_GUITextEnemyLife.SetText(string.Empty);
					m_LastEnemyLifeText = string.Empty;
				}
			}

			// Marker removed when no target was found for a single selected avatar.
			if(hasMarker==false) {
				if(m_GUITextureEnemyMarker!=null) {
					m_GUITextureEnemyMarker.Kill();
					m_GUITextureEnemyMarker = null;
				}
			}

		}

		/// <summary>
		/// The text under the top bar names the selected unit when a single unit other than the
		/// avatar is selected; it is empty otherwise.
		/// </summary>
		private void DrawBars(TKillableList<TUnit> selectedList) {
			// The bar text shows the translated name of the unit type.
			if(selectedList.Count == 1 && !selectedList[0].UnitType.IsAvatar()) {
				m_GUITextBar.SetText(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, selectedList[0].UnitType.Name.Key));
			}
			else {
				m_GUITextBar.SetText(string.Empty);
			}
		}

		/// <summary>
		/// Draws the avatar's level, XP, life and mana bars along the top. Each bar is a colored
		/// border, a black track and an inner fill sized to the current proportion; text and fills
		/// change only when their cached values do.
		/// </summary>
		private void DrawTopBarXPLifeMana(TKillableList<TUnit> selectedList) {
			if(selectedList.Count == 1 && selectedList[0].UnitType.IsAvatar()) {
				TUnit avatarUnit = selectedList[0];

				// The XP background texture stands for the whole set: all bars and icons are
				// created together here and killed together in the else branch.
				if(m_GUITextureBackgroundXP==null) {
					// A new icon list is created each time the bars are created.
					m_GUITextureLifeAndManaIconList = new TKillableList<TGUIElement>();

					m_GUITextureBackgroundXP = new TGUITexture(m_GUIManager, THelperRect.Grow(THelperRect.CreateRect(0.17f, 0.01f, 0.21f, 0.04f), 1), /*depth*/ 1, TColor.Purple);
					m_GUITextureBlackXP = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.17f, 0.01f, 0.21f, 0.04f), /*depth*/ 2, TColor.Black);
					m_GUITextureInnerXP = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.17f, 0.01f, 0.21f, 0.04f), /*depth*/ 3, TColor.Purple);

					// Texts are created only if missing, because the else branch empties them
					// instead of killing them.
					if(m_GUITextXP==null) {
						m_GUITextXP = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.17f, 0.01f, 0.21f, 0.04f), /*depth*/ 4, string.Empty, false);
					}
					m_GUITextureBackgroundLife = new TGUITexture(m_GUIManager, THelperRect.Grow(THelperRect.CreateRect(0.44f, 0.01f, 0.14f, 0.04f), 1), /*depth*/ 1, TColor.Black);
					m_GUITextureBlackLife = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.44f, 0.01f, 0.14f, 0.04f), /*depth*/ 2, TColor.Black);
					m_GUITextureInnerLife = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.44f, 0.01f, 0.14f, 0.04f), /*depth*/ 3, TColor.Black);
					if(m_GUITextLife==null) {
						m_GUITextLife = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.44f, 0.01f, 0.14f, 0.04f), /*depth*/ 4, string.Empty, false);
					}
					m_GUITextureBackgroundMana = new TGUITexture(m_GUIManager, THelperRect.Grow(THelperRect.CreateRect(0.64f, 0.01f, 0.14f, 0.04f),1), /*depth*/ 1, TColor.Black);
					m_GUITextureBlackMana = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.64f, 0.01f, 0.14f, 0.04f), /*depth*/ 2, TColor.Black);
					m_GUITextureInnerMana = new TGUITexture(m_GUIManager, THelperRect.CreateRect(0.64f, 0.01f, 0.14f, 0.04f), /*depth*/ 3, TColor.Black);
					if(m_GUITextMana==null) {
						m_GUITextMana = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.64f, 0.01f, 0.14f, 0.04f), /*depth*/ 4, string.Empty, false);
					}

					Rect rect;
					// Life and mana icons take the right-hand square of their slots, just left of
					// each bar.
					m_GUITextureLifeAndManaIconList.Add(new TGUITexture(m_GUIManager, THelperRect.SubRectSquaredRight(THelperRect.CreateRect(0.39f, 0.005f, 0.04f, 0.05f),out rect),1,TConst.GetSingleton().Image.Unit.PVIcon));
					m_GUITextureLifeAndManaIconList.Add(new TGUITexture(m_GUIManager, THelperRect.SubRectSquaredRight(THelperRect.CreateRect(0.59f, 0.005f, 0.04f, 0.05f),out rect),1,m_AvatarStaticInfo.ManaIcon));
				}

				// XP is read every frame, but level and bar are recalculated only when it changes.
				int xp = THelperAvatar.GetXP(avatarUnit);
				if(xp!=m_LastXP) {
					m_LastXP = xp;

					int level, currentXP, remainingXP;
					// Splits total XP into the level, the XP earned in that level and the XP still
					// needed.
					THelperAvatar.RecalculateLevel(m_LastXP, out level, out currentXP, out remainingXP);
					// XP span of the current level. Example: 40 earned and 60 remaining gives "XP
					// 40/100" and a fill of 0.4.
					double levelXP = currentXP+remainingXP;

					if(m_GUITextLevel==null) {
						m_GUITextLevel = new TGUIText(m_GUIManager, THelperRect.CreateRect(0.05f, 0.01f, 0.1f, 0.04f), /*depth*/ 1, string.Empty, false);
					}
					string levelText = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Level {0}",level);
					m_GUITextLevel.SetText(levelText);

					string xps = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"XP {0}/{1}",currentXP, levelXP);
					m_GUITextXP.SetText(xps);
					
					// The fill is capped at the full track width.
					m_GUITextureInnerXP.SetRect(THelperRect.SubRect(m_GUITextureBlackXP.Rect, 0, 0, (float)Math.Min(currentXP/levelXP,1), 1));
				}

				double pv_proportion;
				byte pv_r,pv_g,pv_b;
				// Life color comes from the avatar's hit points; the proportion output is not
				// used, as the fill is worked out below.
				THelperPV.CalculatePVColor(avatarUnit, out pv_proportion, out pv_r, out pv_g, out pv_b);

				// Shows current/max hit points unless the target's next hit on the avatar is a
				// miss.
				string life = THelperPV.GetPV(avatarUnit)+"/"+THelperPV.GetPVMax(avatarUnit);
				if(avatarUnit.World.WorldClientData.AvatarCurrentTarget!=null) {
					TUnit unitEnemy = avatarUnit.World.WorldClientData.AvatarCurrentTarget;
					if(Common.Helper.THelperPV.HasPV(unitEnemy)) {
						if(unitEnemy.State != null && unitEnemy.State.StateType.RandomNeeded) {
							// Mirror of the enemy check: uses the target's roll and agility
							// against the avatar; only when the hit misses does the text become
							// "miss".
							if(avatarUnit.UnitType.IsDamageDone(unitEnemy, unitEnemy.UnitType.RetrieveAgilityOrMinusOne(unitEnemy), avatarUnit, unitEnemy.State.RandomIntBetweenZeroAnd99, null)==false) {
								life = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"miss");
							}
						}
					}
				}

				// Text, fill width and both colors refresh only when the life text changes.
				if(life!=m_LastLifeText) {
					m_LastLifeText = life;
					m_GUITextLife.SetText(m_LastLifeText);
					// Example: 75 of 100 hit points gives a fill three quarters of the track wide.
					m_GUITextureInnerLife.SetRect(THelperRect.SubRect(m_GUITextureBlackLife.Rect, 0, 0, Math.Min(THelperPV.GetPV(avatarUnit)/(float)THelperPV.GetPVMax(avatarUnit),1),1));
					m_GUITextureInnerLife.SetColor(new TColor(255, pv_r, pv_g, pv_b));

					m_GUITextureBackgroundLife.SetColor(new TColor(255, pv_r, pv_g, pv_b));
				}

				// Avatars without mana keep their mana text and bar unchanged.
				if(THelperMana.HasMana(avatarUnit)) {
					double mana_proportion;
					byte mana_r,mana_g,mana_b;
					bool mana_inv;
					THelperMana.CalculateManaColor(avatarUnit, out mana_proportion, out mana_r, out mana_g, out mana_b, out mana_inv);

					string mana = THelperMana.GetMana(avatarUnit)+"/"+THelperMana.GetManaMax(avatarUnit);

					if(mana!=m_LastManaText) {
						m_LastManaText = mana;

						m_GUITextMana.SetText(m_LastManaText);
						// Same fill rule as life: mana over max mana, capped at 1.
						m_GUITextureInnerMana.SetRect(THelperRect.SubRect(m_GUITextureBlackMana.Rect, 0, 0, Math.Min(THelperMana.GetMana(avatarUnit)/(float)THelperMana.GetManaMax(avatarUnit),1),1));
						m_GUITextureInnerMana.SetColor(new TColor(255, mana_r,mana_g,mana_b));

						m_GUITextureBackgroundMana.SetColor(new TColor(255, mana_r,mana_g,mana_b));
					}
				}

			}
			else {
				// Bars and icons are killed together; XP, level, life and mana texts are only
				// emptied and keep existing.
				if(m_GUITextureBackgroundXP!=null) {
					m_GUITextureBackgroundXP.Kill();
					m_GUITextureBackgroundXP = null;

					m_GUITextureBlackXP.Kill();
					m_GUITextureBlackXP = null;

					m_GUITextureInnerXP.Kill();
					m_GUITextureInnerXP = null;

					m_GUITextureBackgroundLife.Kill();
					m_GUITextureBackgroundLife = null;

					m_GUITextureBlackLife.Kill();
					m_GUITextureBlackLife = null;

					m_GUITextureInnerLife.Kill();
					m_GUITextureInnerLife = null;

					m_GUITextureBackgroundMana.Kill();
					m_GUITextureBackgroundMana = null;

					m_GUITextureBlackMana.Kill();
					m_GUITextureBlackMana = null;

					m_GUITextureInnerMana.Kill();
					m_GUITextureInnerMana = null;

					m_GUITextureLifeAndManaIconList.KillAllElements();
				}

				if(m_GUITextLevel!=null){
					m_GUITextLevel.SetText(string.Empty);
				}
				if(m_GUITextXP!=null){
					m_GUITextXP.SetText(string.Empty);
				}
				// Caches reset so a newly selected avatar redraws all values at once.
				m_LastXP = -1;

				m_LastLifeText = string.Empty;
				if(m_GUITextLife!=null) {
					m_GUITextLife.SetText(string.Empty);
				}
				m_LastLifeText = string.Empty;

				if(m_GUITextMana!=null){
					m_GUITextMana.SetText(string.Empty);
				}
				m_LastManaText = string.Empty;
			}
		}

		/// <summary>
		/// Shows the avatar's gold, in yellow, and the user's diamond count along the right of the
		/// top bar while a single avatar is selected; texts are set only when a value changes.
		/// </summary>
		private void DrawTopBarGoldDiamond(TKillableList<TUnit> selectedList) {
			if(selectedList.Count == 1 && selectedList[0].UnitType.IsAvatar()) {
				TUnit avatarUnit = selectedList[0];

				// All four elements are created together, keyed on the gold text.
				if(m_GUITextGold==null) {
					Rect rect;
					// Each icon takes the right-hand square of its slot; the leftover rect holds
					// the number.
					Rect rectSquared = THelperRect.SubRectSquaredRight(THelperRect.CreateRect(0.78f, 0.005f, 0.12f, 0.05f),out rect);
					m_GUITextureGold = new TGUITexture(m_GUIManager, rectSquared,1,TConst.GetSingleton().Image.Unit.GoldIcon);
					m_GUITextGold = new TGUIText(m_GUIManager, rect, 1, string.Empty, false);
					m_GUITextGold.SetColor(TColor.Yellow);

					// -1 forces the first comparison to set the text, even for zero gold.
					m_LastGold = -1;

					rectSquared = THelperRect.SubRectSquaredRight(THelperRect.CreateRect(0.9f, 0.005f, 0.1f, 0.05f),out rect);
					m_GUITextureDiamond = new TGUITexture(m_GUIManager, rectSquared,1,TConst.GetSingleton().Image.Unit.DiamondIcon);
					m_GUITextDiamond = new TGUIText(m_GUIManager, rect, 1, string.Empty, false);
					m_GUITextDiamond.SetColor(TColor.Diamond);

					m_LastDiamond = -1;
				}

				// Gold comes from the avatar's equipment, diamonds from the stored user data.
				if(m_LastGold != THelperAvatar.GetEquipment(avatarUnit).Gold) {
					m_LastGold = THelperAvatar.GetEquipment(avatarUnit).Gold;
					m_GUITextGold.SetText(m_LastGold.ToString(CultureInfo.InvariantCulture));
				}
				// Diamonds belong to the user data, not the avatar, but they are shown only when
				// an avatar is selected.
				if(m_LastDiamond != TStorageSingleton.GetSingleton().UserData.Diamond) {
					m_LastDiamond = TStorageSingleton.GetSingleton().UserData.Diamond;
					m_GUITextDiamond.SetText(m_LastDiamond.ToString(CultureInfo.InvariantCulture));
				}

			}
			else {
				// All four are killed together, keyed on the gold text.
				if(m_GUITextGold!=null) {
					m_GUITextGold.Kill();
					m_GUITextGold = null;

					m_GUITextureGold.Kill();
					m_GUITextureGold = null;

					m_GUITextDiamond.Kill();
					m_GUITextDiamond = null;

					m_GUITextureDiamond.Kill();
					m_GUITextureDiamond = null;
				}
			}
		}

		/// <summary>
		/// IComparer used to order dynamic info keys by DisplayOrder, smallest first.
		/// </summary>
		public int Compare(TDynamicInfoKey x, TDynamicInfoKey y) {
			int xx = x.DisplayOrder;
			return xx.CompareTo(y.DisplayOrder);
		}

		/// <summary>
		/// Builds the skill buttons along the bottom right from the order trees the order manager
		/// offers. The entries are collected into m_ListOfCurrentSkillsToDraw, a signature string
		/// is built from them, and GUI elements are recreated only when that signature changes.
		/// </summary>
		private void DrawSkillButtons(TKillableList<TUnit> selectedList) {
			if(selectedList.Count == 1) {
				if(selectedList[0].UnitType.IsAvatar()) {
					TUnit avatarUnit = selectedList[0];

					// Fills m_OpenList with the open order trees and may hand back a single tree
					// in orderTreeList that takes over the whole bar.
					Scene.OrderManager.FillOrderTreeList(m_OpenList, out var orderTreeList);

					// A mesmerized avatar, or one moved by a puppet trajectory, gets buttons that
					// are drawn but not clickable.
					bool isMez = THelperRootMez.IsMesmerized(avatarUnit) || avatarUnit.PuppetTrajectory != null;

					// First case: a single button that switches the current order tree back to
					// hack-and-slash.
					if (orderTreeList != null)
					{
						// The avatar is put in the scratch list only for the icon query and
						// cleared right after.
						m_UnitListTemp.Add(avatarUnit);
						var iconIdImageVer = orderTreeList.IconIdImageVer(m_UnitListTemp, TLoaderSingleton.GetSingleton().RessourceLoader, out var _, out var frameBackgroundIdImageVer);
						m_UnitListTemp.Clear();
						m_ListOfCurrentSkillsToDraw.Add(new TQuintupletStruct<TPairStruct<bool, KeyCode>, int, int, int, Action>(
							new TPairStruct<bool, KeyCode>(!isMez, KeyCode.None),
							iconIdImageVer,
							frameBackgroundIdImageVer,
							0,
							() =>
							{
								Scene.OrderManager.CurrentOrderTree = Scene.OrderManager.OrderTreeHackAndSlash;
							}
						)); 
					}
					else if (m_OpenList.Count == 1 && m_OpenList[0].IsCancel)
					{
						// Second case: a lone cancel tree is shown as one button that uses it.
						m_UnitListTemp.Add(avatarUnit);
						var iconIdImageVer = m_OpenList[0].IconIdImageVer(m_UnitListTemp, TLoaderSingleton.GetSingleton().RessourceLoader, out var _, out var frameBackgroundIdImageVer);
						m_UnitListTemp.Clear();
						// Copied to a local so that the lambda keeps this tree even after
						// m_OpenList is cleared below.
						var orderTree = m_OpenList[0];
						m_ListOfCurrentSkillsToDraw.Add(new TQuintupletStruct<TPairStruct<bool, KeyCode>, int, int, int, Action>(
							new TPairStruct<bool, KeyCode>(!isMez, KeyCode.None),
							iconIdImageVer,
							frameBackgroundIdImageVer,
							0,
							() =>
							{
								Scene.OrderManager.OnOrderTreeUsed(orderTree);
							}
						));
					}
					else
					{
						// General case: one button per open tree, walked from the last to the
						// first.
						m_UnitListTemp.Add(avatarUnit);
						double ratio = 0;
						for (var i = m_OpenList.Count - 1; i >= 0; i--)
						{
							var subTree = m_OpenList[i];
							bool isTreeEnable = false;
							// The ratio output is not used; only the enable result matters.
							if (subTree.IsEnableNow(avatarUnit, TLoaderSingleton.GetSingleton().RessourceLoader, out ratio))
							{
								isTreeEnable = true;
							}
							var iconIdImageVer = subTree.IconIdImageVer(m_UnitListTemp, TLoaderSingleton.GetSingleton().RessourceLoader, out var _, out var frameBackgroundIdImageVer);
							var nb = 0;
							TSkill skill = null;
							// For skill trees, nb becomes the skill's mana cost once the avatar
							// has learned it, and -1 otherwise.
							if (subTree is TOrderTreeSkill)
							{
								bool isValid = false;
								skill = (subTree as TOrderTreeSkill).Skill;
								// Finds the category, type and level where this skill sits in the
								// avatar's skill array.
								for (var j = 0; j < m_BonusAndSkillArray.CategoryList.Count; j++)
								{
									var bonusAndSkillCategory = m_BonusAndSkillArray.CategoryList[j];
									for (var k = 0; k < bonusAndSkillCategory.TypeList.Count; k++)
									{
										var bonusAndSkillType = bonusAndSkillCategory.TypeList[k];
										for (var l = 0; l < bonusAndSkillType.LevelList.Count; l++)
										{
											var bonusOrSkill = bonusAndSkillType.LevelList[l];
											if (bonusOrSkill.GetSkill() == skill)
											{
												// The skill counts as learned when the avatar's
												// level in the same category and type is above that
												// level's index. Example: a skill at index 1 needs a
												// type level of 2 or more.
												if (m_AvatarContainer.Caracteristics.SkillList != null)
												{
													for (var m = 0; m < m_AvatarContainer.Caracteristics.SkillList.Count; m++)
													{
														var bonusAndSkillLevel = m_AvatarContainer.Caracteristics.SkillList[m];
														if (bonusAndSkillLevel.CategoryNameToTranslate == bonusAndSkillCategory.CategoryNameToTranslate &&
															bonusAndSkillLevel.TypeNameToTranslate == bonusAndSkillType.TypeNameToTranslate)
														{
															if (bonusAndSkillLevel.Level > bonusAndSkillType.LevelList.IndexOf(bonusOrSkill))
															{
																isValid = true;
															}
														}
													}
												}
											}
										}
									}
								}
								// Non-skill trees keep nb at 0 and show no number.
								if (isValid)
								{
									nb = skill.UsageType.ManaNeeded();
								}
								else
								{
									nb = -1;
								}
							}
							// Trees that are disabled now, or shown while the scene GUI is
							// disabled, get a non-clickable entry with no action.
							if (Scene.IsGUIDisabled || isTreeEnable == false)
							{
								m_ListOfCurrentSkillsToDraw.Add(new TQuintupletStruct<TPairStruct<bool, KeyCode>, int, int, int, Action>(
									new TPairStruct<bool, KeyCode>(false, KeyCode.None),
									iconIdImageVer,
									frameBackgroundIdImageVer,
									nb,
									null
								));
							}
							else
							{
								// Enabled trees get the skill's hotkey and an action that cancels
								// the skill tutorial tip before using the tree; subTree is
								// declared inside the loop, so each lambda keeps its own tree.
								m_ListOfCurrentSkillsToDraw.Add(new TQuintupletStruct<TPairStruct<bool, KeyCode>, int, int, int, Action>(
									new TPairStruct<bool, KeyCode>(!isMez, GetSkillKeyCode(skill)),
									iconIdImageVer,
									frameBackgroundIdImageVer,
									nb,
									() =>
									{
										Controls.Help.TTutorialTip.Cancel_IFN("PageInGame", 2);
										Scene.OrderManager.OnOrderTreeUsed(subTree);
									}
								));
							}
						}
						m_UnitListTemp.Clear();
					}
					// Emptied here because FillOrderTreeList refills it each call.
					m_OpenList.Clear();


					// The tutorial and modal states are in the signature because they decide which
					// tips are drawn; each entry then adds clickable, key, icon, background and
					// mana, each followed by "_".
					m_StringBuilder.Remove(0, m_StringBuilder.Length);
					if(Controls.Help.TTutorialTip.IsCancelled("PageInGame", 0)) {
						m_StringBuilder.Append("#");
					}
					if(Controls.Help.TTutorialTip.IsCancelled("PageInGame", 1)) {
						m_StringBuilder.Append("_");
					}
					if(Controls.Help.TTutorialTip.IsCancelled("PageInGame", 2)) {
						m_StringBuilder.Append("&");
					}
					if(Scene.ModalStack.Count>0) {
						m_StringBuilder.Append("*");
					}
					for(int i = 0; i < m_ListOfCurrentSkillsToDraw.Count; i++) {
						TQuintupletStruct<TPairStruct<bool, KeyCode>, int, int, int, Action> item = m_ListOfCurrentSkillsToDraw[i];
						m_StringBuilder.Append(item.First.First);
						m_StringBuilder.Append("_");
						m_StringBuilder.Append(item.First.Second.ToString());
						m_StringBuilder.Append("_");
						m_StringBuilder.Append(item.Second);
						m_StringBuilder.Append("_");
						m_StringBuilder.Append(item.Third);
						m_StringBuilder.Append("_");
						m_StringBuilder.Append(item.Fourth);
						m_StringBuilder.Append("_");
					}
					// The action is not in the signature, so a change to the action alone does not
					// rebuild the buttons.
					string currentSkill = m_StringBuilder.ToString();
					if(currentSkill != m_LastCurrentSkill) {
						m_LastCurrentSkill = currentSkill;
						m_GUIElementListForCurrentSkills.KillAllElements();

						// Skill area: the right 45% of the bottom band, 0.14 high.
						Rect rectTotal = THelperRect.CreateRect(0.55f,0.86f,0.45f,0.14f);

						Rect rect;
						// rect2 starts as the first button's square and grows by Merge with each
						// button, giving the area the skill tip points at.
						Rect rect2 = THelperRect.SubRectSquaredRight(rectTotal, out rect);

						for(int i = 0; i < m_ListOfCurrentSkillsToDraw.Count; i++) {
							TQuintupletStruct<TPairStruct<bool, KeyCode>, int, int, int, Action> item =  m_ListOfCurrentSkillsToDraw[i];

							// Each button takes the square returned by SubRectSquaredRight; the
							// leftover rect becomes rectTotal, so the next button is cut from what
							// remains.
							Rect rect3 = THelperRect.SubRectSquaredRight(rectTotal, out rect);
							rect2 = THelperRect.Merge(rect3, rect2);

							// Icon at 80% of the square, shifted right by 0.1 of its width, drawn
							// over the frame.
							Rect rect3Small = THelperRect.SubRect(rect3, JoystickRadiusProportion,0,0.8f,0.8f);
							rectTotal = rect;
							// Clickable entries become buttons; the others become textures drawn
							// with the gray transform.
							if(item.First.First == true) {
								// With a frame, the button uses the frame image and the icon is
								// drawn over it; without one, the icon itself is the button.
								if(item.Third!=0) {
									m_GUIElementListForCurrentSkills.Add(new TGUIButton(m_GUIManager, rect3, 1, item.Third, item.First.Second, item.Fifth));
									m_GUIElementListForCurrentSkills.Add(new TGUITexture(m_GUIManager, rect3Small, 2, item.Second));
								}
								else {
									m_GUIElementListForCurrentSkills.Add(new TGUIButton(m_GUIManager, rect3, 1, item.Second, item.First.Second, item.Fifth));
								}
								// A positive mana cost is written in the lower part of the square.
								if(item.Fourth>0) {
									TGUIText text = new TGUIText(m_GUIManager, THelperRect.SubRect(rect3,0,0.6f,1,0.4f), 3, item.Fourth.ToString(CultureInfo.InvariantCulture), false);
									text.SetColor(TColor.Diamond);
									m_GUIElementListForCurrentSkills.Add(text);
								}
							}
							else {
								// An unlearned skill (nb = -1) keeps its frame off and shows only
								// the gray icon, even when a frame is available.
								if(item.Third!=0 && item.Fourth>=0) {
									m_GUIElementListForCurrentSkills.Add(new TGUITexture(m_GUIManager, rect3, 1, item.Third, m_ColorTransformDisabled));
									m_GUIElementListForCurrentSkills.Add(new TGUITexture(m_GUIManager, rect3Small, 2, item.Second, m_ColorTransformDisabled));
								}
								else {
									m_GUIElementListForCurrentSkills.Add(new TGUITexture(m_GUIManager, rect3, 2, item.Second, m_ColorTransformDisabled));
								}
								if(item.Fourth>0) {
									TGUIText text = new TGUIText(m_GUIManager, THelperRect.SubRect(rect3,0,0.6f,1,0.4f), 3, item.Fourth.ToString(CultureInfo.InvariantCulture), false);
									text.SetColor(TColor.Diamond);
									m_GUIElementListForCurrentSkills.Add(text);
								}
							}
						}
						// The three "PageInGame" tips (move, hide in the woods, use skills) are
						// added only while no modal dialog is open.
						if(Scene.ModalStack.Count == 0) {
							m_GUIElementListForCurrentSkills.AddRange(Controls.Help.TTutorialTip.CreateGUIElementList(THelperRect.CreateRect(JoystickRadiusProportion, 0.35f, 0.8f, 0.5f), "Click on ground to move","PageInGame", 0, true, m_GUIManager, 5.0f));
							m_GUIElementListForCurrentSkills.AddRange(Controls.Help.TTutorialTip.CreateGUIElementList(THelperRect.CreateRect(0.3f, JoystickRadiusProportion, 0.2f, 0.2f), "Hide in the woods","PageInGame", 1, true, m_GUIManager, 5.0f));
							m_GUIElementListForCurrentSkills.AddRange(Controls.Help.TTutorialTip.CreateGUIElementList(rect2, "Click here to use you skills","PageInGame", 2, true, m_GUIManager, 5.0f));
						}
					}
					// Cleared after every call, so the next frame builds the list from scratch.
					m_ListOfCurrentSkillsToDraw.Clear();
				}
				else {
					// Signature reset to null so that selecting an avatar again always rebuilds.
					m_GUIElementListForCurrentSkills.KillAllElements();
					m_LastCurrentSkill = null;
				}
			}
			else {
				m_GUIElementListForCurrentSkills.KillAllElements();
				m_LastCurrentSkill = null;
			}
		}

		/// <summary>
		/// Maps a skill to a hotkey from its type's position within its category: positions 1 to 6
		/// become Alpha5 to Alpha9 and then Alpha0, and anything else, including a skill not found
		/// or a null skill, gets Alpha6. Requires m_BonusAndSkillArray to be loaded.
		/// </summary>
		private KeyCode GetSkillKeyCode(TSkill skill) {
			// -1 means not found; a match sets it to the type position plus one.
			int num = -1;
			for(int i=0;i<m_BonusAndSkillArray.CategoryList.Count;i++) {
				// The type position restarts at 0 for each category.
				int num2 = 0;
				TBonusAndSkillCategory bonusAndSkillCategory = m_BonusAndSkillArray.CategoryList[i];
				for(int j=0;j<bonusAndSkillCategory.TypeList.Count;j++) {
					TBonusAndSkillType bonusAndSkillType = bonusAndSkillCategory.TypeList[j];
					for(int k=0;k<bonusAndSkillType.LevelList.Count;k++) {
						TBonusOrSkill bonusOrSkill = bonusAndSkillType.LevelList[k];
						// A match leaves the level loop, then the type loop through the num check;
						// the category loop keeps going, so a later match in another category
						// overrides the result.
						if(bonusOrSkill.GetSkill() == skill) {
							num = num2+1;
							break;
						}
					}
					if(num>0) {
						break;
					}
					// Counts types in this category that did not hold the skill.
					num2++;
				}
			}
			// Example: a skill in the third type of its category gives num 3 and so Alpha7.
			if(num == 1) {
				return KeyCode.Alpha5;
			}
			if(num == 2) {
				return KeyCode.Alpha6;
			}
			if(num == 3) {
				return KeyCode.Alpha7;
			}
			if(num == 4) {
				return KeyCode.Alpha8;
			}
			if(num == 5) {
				return KeyCode.Alpha9;
			}
			if(num == 6) {
				return KeyCode.Alpha0;
			}
			return KeyCode.Alpha6;
		}

	}
}
