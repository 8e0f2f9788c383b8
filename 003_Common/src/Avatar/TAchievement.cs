/*
 * Tracks player achievements: TAchievement subclasses define each goal and react to game events,
 * TUserAchievement holds one player's progress counter for one goal, TAchievementUserData owns a
 * player's progress and completion lists, and TAchievementEngine fans every event out to them.
 * Each engine On... method walks the normal list and then the daily list. For each goal it fetches
 * or creates the matching progress record, skips goals that IsCompleted already reports as done,
 * and asks the goal's hook whether this event finished it. A finish is appended to a completed
 * list and pays the goal's Diamond reward through OnDiamondWon, which is itself an event, so
 * rewards can cascade into diamond goals; normal-list finishes also run OnAchievementCompleted for
 * goals that count other goals. Init and InitAchievements must run before events, or the unit-type
 * lookup stays null and the lists stay empty.
 */
using Common.Generic;
using Common.Unit;
using Common.Interface;
using Common.ODX;

namespace Common.Avatar {
    /// <summary>
    /// Abstract goal definition shared by the normal and the daily list; a subclass keeps its rule
    /// in IsCompleted and in whichever On... hooks it overrides, and the engine keys player
    /// progress by Id.
    /// </summary>
    public abstract class TAchievement : TSuper {
        /// <summary>
        /// Bounded by the ODX constraint to -1..2 and locked in the editor; the engine tells daily
        /// goals apart only by the list that holds them, not by this field.
        /// </summary>
        [ODXConstraintIsIntBorne(IsNotEditable = true, Min = -1, Max = 2, Tip = "Is Daily Artifact?")]
        [ODX]public int DailyIndiceOrMinusOne;
        /// <summary>
        /// Locked ODX field bounded to 0..2500; the engine methods below read neither it nor Day.
        /// </summary>
        [ODXConstraintIsIntBorne(IsNotEditable = true, Min = 0, Max = 2500, Tip = "Year for Daily Artifact?")]
        [ODX]public int Year;
        /// <summary>
        /// Locked ODX field bounded to 0..400, declared the same way as Year.
        /// </summary>
        [ODXConstraintIsIntBorne(IsNotEditable = true, Min = 0, Max = 400, Tip = "Day for Daily Artifact?")]
        [ODX]public int Day;
        /// <summary>
        /// Diamonds granted when this goal finishes; the engine passes it to OnDiamondWon even when
        /// it is 0, so diamond-counting goals still get the event.
        /// </summary>
        public int Diamond;
        /// <summary>
        /// Key linking this definition to TUserAchievement.IdAchievement; normal and daily records
        /// live in separate lists, so the same Id may appear in both without clashing, while two
        /// goals sharing an Id within one list share one progress record.
        /// </summary>
        public int Id;

        public abstract bool IsMax();

        public abstract bool IsCompleted(int done, out double proportionDone, out int toDo);

        /// <summary>
        /// Takes the text, unit-type and artifact lookups as arguments instead of from the engine,
        /// so it can be called without an initialised engine.
        /// </summary>
        public abstract TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById);

        #region On...
        /// <returns>true s'il y a eu progression</returns>
        public virtual bool OnUnitKilled(TUserAchievement userAchievement, TUnit targetUnit, TWeapon shooterWeaponOrNull, IGetUnitTypeById getUnitTypeById) { return false; }
        /// <summary>
        /// Every hook defaults to false, so a subclass reacts only to the events it overrides; a
        /// true return makes the engine record the goal as completed and pay Diamond at once,
        /// whatever Done now holds.
        /// </summary>
        public virtual bool OnAvatarKilled(TUserAchievement userAchievement) { return false; }
        public virtual bool OnMapWon(TUserAchievement userAchievement) { return false; }
        public virtual bool OnSurvival(TUserAchievement userAchievement, double gameTime) { return false; }
        /// <summary>
        /// Receives the three difficulty flags of the finished map exactly as the caller passed
        /// them to the engine.
        /// </summary>
        public virtual bool OnMapCompleted(TUserAchievement userAchievement, bool easy, bool normal, bool hard) { return false; }
        public virtual bool OnCampaignCompleted(TUserAchievement userAchievement) { return false; }
        public virtual bool OnAvatarLevelUp(TUserAchievement userAchievement, int newLevel) { return false; }
        /// <summary>
        /// Gets the weapon XP category and the new level unchanged from the engine; any filtering
        /// on them belongs to the override.
        /// </summary>
        public virtual bool OnAvatarWeaponLevelUp(TUserAchievement userAchievement, TWeaponXPCategory weaponXPCategory, int newLevel) { return false; }
        public virtual bool OnAvatarGoldWon(TUserAchievement userAchievement, int quantity) { return false; }
        /// <summary>
        /// Also fired by the engine itself with each finished goal's Diamond, so an override sees
        /// rewarded diamonds as well as diamonds the caller reports.
        /// </summary>
        public virtual bool OnDiamondWon(TUserAchievement userAchievement, int quantity) { return false; }
        public virtual bool OnAvatarUseArtifact(TUserAchievement userAchievement, int idArtifact) { return false; }
        public virtual bool OnAvatarSellArtifact(TUserAchievement userAchievement) { return false; }
        public virtual bool OnAvatarPlayCasino(TUserAchievement userAchievement) { return false; }
        /// <summary>
        /// Gets the number of finished goals in the normal list and that list's size, both computed
        /// by the engine before the round of hooks starts.
        /// </summary>
        public virtual bool OnAchievementCompleted(TUserAchievement userAchievement, int nbCompleted, int nbTotal) { return false; }
        public virtual bool OnGoldBought(TUserAchievement userAchievement) { return false; }
        public virtual bool OnDiamondBought(TUserAchievement userAchievement) { return false; }
        #endregion
    }

    /// <summary>
    /// One player's progress on one goal, created on demand by TAchievementUserData; hooks receive
    /// it to change Done, and the engine passes Done to TAchievement.IsCompleted.
    /// </summary>
    public class TUserAchievement : TSuper {
        /// <summary>
        /// id in problem database
        /// </summary>
        [ODX] public int IdAchievement;
        /// <summary>
        /// Starts at 0 in a new record; the engine never writes it itself, only hooks receive the
        /// record and IsCompleted reads the value.
        /// </summary>
        [ODX] public int Done;
        /// <summary>
        /// The engine decides completion through TAchievement.IsCompleted on Done and neither sets
        /// nor reads this flag.
        /// </summary>
        [ODX] public bool IsCompleted;
    }

    /// <summary>
    /// Dispatches events to goals; one engine can serve many players because all per-player state
    /// lives in the TAchievementUserData passed to each call, while the engine holds only
    /// definitions and the unit-type lookup.
    /// </summary>
    public class TAchievementEngine : TSuper {
        /// <summary>
        /// Set by Init and handed only to OnUnitKilled hooks; null until Init runs.
        /// </summary>
        IGetUnitTypeById m_GetUnitTypeById;

        /// <summary>
        /// The reference is readonly but the contents are not: InitAchievements refills it in
        /// place, so anyone holding this list sees the new goals.
        /// </summary>
        public readonly TList<TAchievement> AchievementList; // sert aux ODX
        /// <summary>
        /// Daily goals are checked after the normal ones in each dispatcher, use separate progress
        /// records, and their completions skip the count-based OnAchievementCompleted step.
        /// </summary>
        public readonly TList<TAchievement> AchievementDailyList; // sert aux ODX

        /// <summary>
        /// Both lists exist from construction, so dispatchers run, doing nothing, before
        /// InitAchievements is called.
        /// </summary>
        public TAchievementEngine() {
            AchievementList = new TList<TAchievement>();
            AchievementDailyList = new TList<TAchievement>();
        }

        public void Init(IGetUnitTypeById getUnitTypeById) {
            m_GetUnitTypeById = getUnitTypeById;
        }

        /// <summary>
        /// Replaces both lists' contents with the given goals in their order, which is the order
        /// hooks fire and rewards are paid; player progress is untouched, so records for dropped
        /// Ids stay in user data.
        /// </summary>
        public void InitAchievements(TList<TAchievement> achievementList, TList<TAchievement> achievementDailyList) {
            AchievementList.Clear();
            AchievementList.AddRange(achievementList);
            AchievementDailyList.Clear();
            AchievementDailyList.AddRange(achievementDailyList);
        }

        /// <summary>
        /// Linear search of the normal list only, so daily goals are never found here; returns the
        /// first match when Ids repeat and null when none matches.
        /// </summary>
        public TAchievement GetAchievementById(int id) {
            for(int i = 0; i < AchievementList.Count; i++) {
                TAchievement problem = AchievementList[i];
                if(problem.Id == id) {
                    return problem;
                }
            }
            return null;
        }

        /// <summary>
        /// Pattern shared by every dispatcher below. Example: normal goal 5 is unfinished,
        /// GetOrCreate returns its record, the hook returns true; the record is appended to
        /// CompletedList, OnAchievementCompleted re-checks count-based goals, then OnDiamondWon
        /// with goal 5's Diamond lets diamond goals react.
        /// </summary>
        public void OnUnitKilled(TAchievementUserData achievementUserData, TUnit targetUnit,
            TWeapon shooterWeaponOrNull) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                // Creates the record on first sight and before the completion check, so a single
                // event fills user data with a record for every goal in the list.
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                // Skipping finished goals keeps a goal from being recorded and rewarded twice;
                // this relies on IsCompleted turning true once the hook has reported the finish.
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    // Only this hook receives the stored unit-type lookup, null if Init was not
                    // called.
                    bool bWonSomething = achievement.OnUnitKilled(userAchievement, targetUnit, shooterWeaponOrNull, m_GetUnitTypeById);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        // Runs before the reward, so count-based goals see this completion first;
                        // any goal they finish pays its own diamonds before this goal's Diamond is
                        // paid.
                        OnAchievementCompleted(achievementUserData);
                        // Recursive: the reward is a new diamond event over both lists, which may
                        // finish further goals that pay further rewards.
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            // The daily pass starts only after the whole normal pass, including its reward
            // cascades, so daily goals finished by those cascades are already skipped here.
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                // Reads the daily record list, keeping a daily goal's progress apart from a normal
                // goal with the same Id.
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnUnitKilled(userAchievement, targetUnit, shooterWeaponOrNull, m_GetUnitTypeById);
                    if (bWonSomething) {
                        // Daily finishes go to CompletedDailyList and, unlike the normal pass, do
                        // not trigger OnAchievementCompleted, so they never change the counts
                        // given to count-based goals.
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Same two passes as OnUnitKilled with no event data; a goal counting deaths advances its
        /// own Done in its hook.
        /// </summary>
        public void OnAvatarKilled(TAchievementUserData achievementUserData) {
            for(int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if(!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarKilled(userAchievement);
                    if(bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for(int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if(!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarKilled(userAchievement);
                    if(bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Same two passes; when one win finishes several goals, the order of AchievementList
        /// decides which is recorded and rewarded first.
        /// </summary>
        public void OnMapWon(TAchievementUserData achievementUserData) {
            for(int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if(!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnMapWon(userAchievement);
                    if(bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for(int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if(!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnMapWon(userAchievement);
                    if(bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Forwards the three difficulty flags unchanged to both passes; the engine makes no choice
        /// among them.
        /// </summary>
        public void OnMapCompleted(TAchievementUserData achievementUserData, bool easy, bool normal, bool hard) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnMapCompleted(userAchievement, easy, normal, hard);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnMapCompleted(userAchievement, easy, normal, hard);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Same two passes with no event data; each call still creates missing records for every
        /// goal in both lists.
        /// </summary>
        public void OnCampaignCompleted(TAchievementUserData achievementUserData) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnCampaignCompleted(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnCampaignCompleted(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Forwards gameTime untouched; any time threshold lives in the subclass hook.
        /// </summary>
        public void OnSurvival(TAchievementUserData achievementUserData, double gameTime) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnSurvival(userAchievement, gameTime);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnSurvival(userAchievement, gameTime);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// newLevel goes to each hook as-is; the engine does not compare it with earlier levels, so
        /// repeating a level reaches the hooks again.
        /// </summary>
        public void OnAvatarLevelUp(TAchievementUserData achievementUserData, int newLevel) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarLevelUp(userAchievement, newLevel);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarLevelUp(userAchievement, newLevel);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Forwards category and level to every goal; each goal filters on them itself.
        /// </summary>
        public void OnAvatarWeaponLevelUp(TAchievementUserData achievementUserData, TWeaponXPCategory weaponXPCategory, int newLevel) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarWeaponLevelUp(userAchievement, weaponXPCategory, newLevel);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarWeaponLevelUp(userAchievement, weaponXPCategory, newLevel);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Gold is reported only by callers: unlike Diamond rewards, the engine pays no gold, so
        /// this runs only when outside code reports a gain.
        /// </summary>
        public void OnAvatarGoldWon(TAchievementUserData achievementUserData, int quantity) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarGoldWon(userAchievement, quantity);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarGoldWon(userAchievement, quantity);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Runs after each normal-list completion. Example: with 10 goals of which 9 are now
        /// finished, every unfinished goal's hook gets (9, 10); a goal finished here recurses into
        /// this method, which counts again, so chained count-based goals settle within one call.
        /// </summary>
        void OnAchievementCompleted(TAchievementUserData achievementUserData) {
            // compte les achievements dej finis normaux
            int nbAlreadyDone = 0;
            // Ends equal to AchievementList.Count, since every goal in the loop adds one.
            int nbTotal = 0;
            for(int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                ++nbTotal;
                // Creates missing records too, like the dispatchers do.
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                // A goal counts as done by IsCompleted on its Done, count-based goals included
                // once they are finished.
                bool isCompleted = achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo);
                if(isCompleted) {
                    ++nbAlreadyDone;
                }
            }

            // les achievements qui dependent des achievements: "finir tous les achievements"
            for(int i = 0; i < AchievementList.Count; i++) {
                // Counts stay fixed for this loop; a completion inside it recurses with fresh
                // counts, but goals later in this loop still get the values computed above.
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if(!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAchievementCompleted(userAchievement, nbAlreadyDone, nbTotal);
                    if(bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        // Recursion stops once no unfinished goal's hook returns true for the
                        // current counts.
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            // les achievements Daily qui dependent des achievements: "finir tous les achievements"
            for(int i = 0; i < AchievementDailyList.Count; i++) {
                // Daily goals receive the normal list's counts; daily completions are not part of
                // them.
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if(!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAchievementCompleted(userAchievement, nbAlreadyDone, nbTotal);
                    if(bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Public and virtual, and also the engine's own reward path: each completion calls it with
        /// that goal's Diamond. Example: goal A with Diamond 10 finishes, OnDiamondWon(10) runs; if
        /// diamond goal B then finishes with Diamond 5, OnDiamondWon(5) runs nested before the
        /// round for A's 10 continues.
        /// </summary>
        public virtual void OnDiamondWon(TAchievementUserData achievementUserData, int quantity) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    // quantity is 0 when a finished goal has Diamond 0; hooks are still called
                    // with it.
                    bool bWonSomething = achievement.OnDiamondWon(userAchievement, quantity);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        // Nested reward; it ends because each rewarded goal, once reported
                        // finished, is skipped by the IsCompleted guard on re-entry.
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnDiamondWon(userAchievement, quantity);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Passes the artifact Id so goals can require a specific artifact; the engine does no
        /// artifact lookup.
        /// </summary>
        public void OnAvatarUseArtifact(TAchievementUserData achievementUserData, int idArtifact) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarUseArtifact(userAchievement, idArtifact);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarUseArtifact(userAchievement, idArtifact);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Carries no item data, so goals can react only to the fact of a sale.
        /// </summary>
        public void OnAvatarSellArtifact(TAchievementUserData achievementUserData) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarSellArtifact(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarSellArtifact(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Carries no data, so goals can react only to the fact of a play.
        /// </summary>
        public void OnAvatarPlayCasino(TAchievementUserData achievementUserData) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarPlayCasino(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnAvatarPlayCasino(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Purchase event without an amount, unlike OnAvatarGoldWon, which carries the quantity.
        /// </summary>
        public void OnGoldBought(TAchievementUserData achievementUserData) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnGoldBought(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnGoldBought(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }

        /// <summary>
        /// Purchase event without an amount; it does not call OnDiamondWon, so bought diamonds
        /// reach only goals overriding OnDiamondBought.
        /// </summary>
        public void OnDiamondBought(TAchievementUserData achievementUserData) {
            for (int i = 0; i < AchievementList.Count; i++) {
                TAchievement achievement = AchievementList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnDiamondBought(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievement(userAchievement);
                        OnAchievementCompleted(achievementUserData);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
            for (int i = 0; i < AchievementDailyList.Count; i++) {
                TAchievement achievement = AchievementDailyList[i];
                TUserAchievement userAchievement = achievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                double proportionDone;
                int toDo;
                if (!achievement.IsCompleted(userAchievement.Done, out proportionDone, out toDo)) {
                    bool bWonSomething = achievement.OnDiamondBought(userAchievement);
                    if (bWonSomething) {
                        achievementUserData.AddCompletedAchievementDaily(userAchievement);
                        OnDiamondWon(achievementUserData, achievement.Diamond);
                    }
                }
            } // boucle sur les problèmes
        }
    }

    /// <summary>
    /// Per-player store read and appended to by the engine; nothing here removes single entries,
    /// and InitUser clears only the two progress lists.
    /// </summary>
    public class TAchievementUserData : TSuper {
        public readonly TList<TUserAchievement> UserAchievementList; // for ODX
        /// <summary>
        /// Finished normal records appended in the order the engine completes them, nested
        /// completions from rewards included.
        /// </summary>
        public readonly TList<TUserAchievement> CompletedList; // for ODX
        /// <summary>
        /// Progress records for daily goals, searched apart from UserAchievementList so Ids may
        /// overlap between the two.
        /// </summary>
        public readonly TList<TUserAchievement> UserAchievementDailyList; // for ODX
        public readonly TList<TUserAchievement> CompletedDailyList; // for ODX

        public TAchievementUserData() {
            UserAchievementList = new TList<TUserAchievement>(); // for ODX
            CompletedList = new TList<TUserAchievement>(); // for ODX
            UserAchievementDailyList = new TList<TUserAchievement>(); // for ODX
            CompletedDailyList = new TList<TUserAchievement>(); // for ODX
        }

        /// <param name="list">on copie</param>
        /// <param name="listDaily">on copie</param>
        public void InitUser(TList<TUserAchievement> list, TList<TUserAchievement> listDaily) {
            // Clears before appending, so a second call replaces progress instead of merging it;
            // CompletedList and CompletedDailyList keep their entries.
            UserAchievementList.Clear();
            UserAchievementList.AddRange(list);
            UserAchievementDailyList.Clear();
            UserAchievementDailyList.AddRange(listDaily);
        }

        /// <summary>
        /// Linear search; on a miss it appends a fresh record with Done 0 and returns it, so
        /// callers never get null.
        /// </summary>
        public TUserAchievement GetOrCreateUserAchievementById(int idAchievement) {
            for (int i = 0; i < UserAchievementList.Count; i++) {
                TUserAchievement userAchievement = UserAchievementList[i];
                if (userAchievement.IdAchievement == idAchievement) {
                    return userAchievement;
                }
            }
            TUserAchievement result = new TUserAchievement();
            result.IdAchievement = idAchievement;
            // Storing the new record here lets a hook's change to Done persist in the user data
            // for the next event.
            UserAchievementList.Add(result);
            return result;
        }

        /// <summary>
        /// Same lookup-or-create as above, against the daily record list.
        /// </summary>
        public TUserAchievement GetOrCreateUserAchievementDailyById(int idAchievement) {
            for (int i = 0; i < UserAchievementDailyList.Count; i++) {
                TUserAchievement userAchievement = UserAchievementDailyList[i];
                if (userAchievement.IdAchievement == idAchievement) {
                    return userAchievement;
                }
            }
            TUserAchievement result = new TUserAchievement();
            result.IdAchievement = idAchievement;
            UserAchievementDailyList.Add(result);
            return result;
        }

        /// <summary>
        /// No duplicate check here; the engine's IsCompleted guard before each hook keeps one goal
        /// from being added twice.
        /// </summary>
        public void AddCompletedAchievement(TUserAchievement userAchievement) {
            CompletedList.Add(userAchievement);
        }

        public void AddCompletedAchievementDaily(TUserAchievement userAchievement) {
            CompletedDailyList.Add(userAchievement);
        }
    } // class TAchievementUserData
}
