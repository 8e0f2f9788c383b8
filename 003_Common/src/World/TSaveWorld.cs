/*
 * Builds a snapshot of a world for saving and loading, with each field serialized through the ODX
 * attribute. Fill copies the world state, peoples, units, games and users into save objects and
 * keeps units sorted by id, using this class itself as the comparer. The split methods write
 * neutral units (those with people id 1) into a second compressed buffer and the rest with the
 * main object. Loading merges the two buffers back and sorts again by id.
 */
using System;
using System.Collections.Generic;
using Common.Base;
using Common.Unit;
using Common.Generic;
using Common.Game;
using Common.ODX;
using Common.Geom;
using Common.Helper;
using Common.Compress;

namespace Common.World
{
    public class TSaveWorld : TSuper, IComparer<TSaveUnit>
    {
        #region members
        [ODX.ODX]
        public TList<TSavePeople> SavePeopleList;
        [ODX.ODX]
        public TList<TSaveUnit> SaveUnitList;
        [ODX.ODX]
        public double GameTimeInSeconds;
        [ODX.ODX]
        public int LastClosedActionLogItemId;
        [ODX.ODX]
        public TVector2D Size;
        [ODX.ODX]
        public TList<TSaveGame> SaveGameList;
        [ODX.ODX]
        public TList<TSaveUser> SaveUserList;
        [ODX.ODX]
        public TWorldData WorldData;
        [ODX.ODX]
        public double GameTimeLastActiveUnitKilled;
        [ODX.ODX]
        public TStatistics Statistics;
        [ODX.ODX]
        public int MapDifficulty;
        #endregion

        #region constructor
        public TSaveWorld() { }
        #endregion

        #region methods
        internal void Fill(TWorld world)
        {
            this.WorldData = world.WorldData;
            this.GameTimeInSeconds = world.Scheduler.GameTimeInSeconds;
            // The current item is still open, so the last closed one is its id minus one; when no
            // frame has been closed yet, this is 0.
            this.LastClosedActionLogItemId = world.ActionLog.CurrentActionLogItem.Id - 1;
            this.GameTimeLastActiveUnitKilled = world.GameTimeLastActiveUnitKilled;

            // Difficulty is stored as 0, 1 or 2; any other enum value leaves the field unchanged,
            // which is 0 on a fresh object.
            switch (world.MapDifficulty)
            {
                case EMapDifficulty.Easy:
                    this.MapDifficulty = 0;
                    break;
                case EMapDifficulty.Normal:
                    this.MapDifficulty = 1;
                    break;
                case EMapDifficulty.Hard:
                    this.MapDifficulty = 2;
                    break;
            }

            this.Size = world.Size;

            this.SavePeopleList = new TList<TSavePeople>();
            foreach (TPeople people in world.PeopleList)
            {
                TSavePeople savePeople = people.Save();
                // The ended flag comes from the world's ended list and overrides whatever Save put
                // there.
                savePeople.IsGameEnded = world.EndedGamePeopleList.Contains(people);
                this.SavePeopleList.Add(savePeople);
            }

            this.SaveUnitList = new TList<TSaveUnit>();
            foreach (TUnit unit in world.UnitList)
            {
                TSaveUnit saveUnit = unit.Save();
                this.SaveUnitList.Add(saveUnit);
            }
            // Sorting by id gives a unit order that does not depend on the world's list order;
            // DeserializeCompressedSplit sorts again after merging.
            this.SaveUnitList.Sort(this);

            if (world.GameManager != null)
            {

                // The game and user lists stay null, not empty, when there is no game manager or
                // nothing to save, so readers must check for null.
                if (world.GameManager.GameList.Count > 0)
                {
                    this.SaveGameList = new TList<TSaveGame>();
                    foreach (TGame game in world.GameManager.GameList)
                    {
                        TSaveGame saveGame = game.Save();
                        this.SaveGameList.Add(saveGame);
                    }
                }
                if (world.GameManager.UserList.Count > 0)
                {
                    this.SaveUserList = new TList<TSaveUser>();
                    foreach (TUser user in world.GameManager.UserList)
                    {
                        TSaveUser saveUser = user.Save();
                        this.SaveUserList.Add(saveUser);
                    }
                }
            }
            Statistics = world.Statistics;
        }

        /// <summary>
        /// Returns the id of the n-th player people in list order, counting only players from 0;
        /// with peoples [neutral, player A, computer, player B], index 1 gives B's id. Returns -1
        /// when the index is out of range.
        /// </summary>
        public int GetPlayerPeopleId(int playerPeopleIndice)
        {
            int currentIndex = 0;

            foreach (TSavePeople people in this.SavePeopleList)
            {
                if (people.IsPlayer)
                {
                    if (currentIndex == playerPeopleIndice)
                    {
                        return people.Id;
                    }
                    currentIndex++;
                }
            }

            return -1;
        }

        public int Compare(TSaveUnit x, TSaveUnit y)
        {
            return x.Id.CompareTo(y.Id);
        }
        #endregion

        #region methods splitting
        public void SerializeCompressedSplit(out byte[] serializedMain, out byte[] serializedNeutralUnit)
        {
            TList<TSaveUnit> saveTotalUnitList = this.SaveUnitList;

            // Holds the units with PeopleId 1; the load side reads this buffer back as a TSaveUnit
            // list.
            TList<TSuper> saveNeutralUnitList = new TList<TSuper >();
            TList<TSaveUnit> saveMainUnitList = new TList<TSaveUnit>();
            foreach (TSaveUnit saveUnit in this.SaveUnitList)
            {
                if (saveUnit.PeopleId == 1)
                {
                    saveNeutralUnitList.Add(saveUnit);//sauvegarde des unités neutres
                }
                else
                {
                    saveMainUnitList.Add(saveUnit);//sauvegarde des autres unitées
                }
            }
            // SaveUnitList is swapped for the non-neutral units so that the main buffer leaves out
            // neutral ones; the full list is put back after both buffers are compressed.
            this.SaveUnitList = saveMainUnitList;
            serializedMain = THelperSerialize.SerializeVerboseBinary(this);
            serializedNeutralUnit = THelperSerialize.SerializeVerboseBinary(saveNeutralUnitList);
            {
                // Each buffer gets its own compressor instance, and DeserializeCompressedSplit
                // mirrors this with one instance per buffer.
                TCompressor compressor = new TCompressor();
                serializedMain = compressor.Compress(serializedMain);
                compressor = new TCompressor();
                serializedNeutralUnit = compressor.Compress(serializedNeutralUnit);
                //APRES LA COMPRESSION ON REMET LE TOTAL
                this.SaveUnitList = saveTotalUnitList;
            }

        }
        static public TSaveWorld DeserializeCompressedSplit(byte[] serializedMain, byte[] serializedNeutralUnit)
        {
            TCompressor compressor = new TCompressor();
            serializedMain = compressor.DeCompress(serializedMain);
            compressor = new TCompressor();
            serializedNeutralUnit = compressor.DeCompress(serializedNeutralUnit);
            TSaveWorld saveWorld = THelperSerialize.DeserializeVerboseBinary<TSaveWorld>(serializedMain);
            TList<TSaveUnit> saveNeutralUnitList = THelperSerialize.DeserializeListVerboseBinary<TSaveUnit>(serializedNeutralUnit);
            // Neutral units are appended and the whole list is sorted by id, which restores the
            // order Fill produced.
            saveWorld.SaveUnitList.AddRange(saveNeutralUnitList);
            saveWorld.SaveUnitList.Sort(saveWorld);
            return saveWorld;
        }
        #endregion
    }
}
