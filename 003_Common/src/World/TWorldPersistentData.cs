/*
 * Keeps the ids of units not to spawn as an int list serialized into a byte array, held in an ODX
 * field. AddUnitNotToSpawn decodes the list (or starts an empty one), appends the unit id,
 * re-encodes it and then fires OnChanged. ModifyWorldMasterAfterLoad decodes the same bytes and
 * kills each listed unit found in the master world's UnitDico.
 */
using System;
using Common.Generic;
using Common.Helper;
using Common.Unit;

namespace Common.World
{
    public class TWorldPersistentData : TSuper
    {
        [Common.ODX.ODX]
        public byte[] ListIdNotToSpawn;

        /// <summary>
        /// Invoked with this instance after each add; when it is null, no notification is sent.
        /// </summary>
        public Action<TWorldPersistentData> OnChanged = null;

        public void AddUnitNotToSpawn(TUnit unit)
        {
            TList<int> listIdNotToSpawn = null;
            if (ListIdNotToSpawn != null) // Already set once, get the list from the persistent data
            {
                listIdNotToSpawn = THelperIntList.GetIntListFromBinary(ListIdNotToSpawn);
            }
            else // Never been set yet
            {
                listIdNotToSpawn = new TList<int>();
            }
            // There is no duplicate check, so adding the same unit twice stores its id twice.
            listIdNotToSpawn.Add(unit.Id);
            ListIdNotToSpawn = THelperIntList.GetIntListAsBinary(listIdNotToSpawn);

            if(OnChanged != null)
            {
                OnChanged(this);
            }
        }

        public void ModifyWorldMasterAfterLoad(TWorld worldMaster)
        {
            if(ListIdNotToSpawn != null)
            {
                TList<int> listIdNotToSpawn = THelperIntList.GetIntListFromBinary(ListIdNotToSpawn);
                foreach(int idUnitNotToSpawn in listIdNotToSpawn)
                {
                    // Ids with no matching unit in UnitDico are skipped.
                    if (worldMaster.UnitDico.ContainsKey(idUnitNotToSpawn))
                    {
                        worldMaster.UnitDico[idUnitNotToSpawn].Kill();
                    }
                }
            }
        }

    }
}
