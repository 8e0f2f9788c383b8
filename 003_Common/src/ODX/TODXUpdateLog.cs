using System;
using Common.Generic;
using Common.Base;

namespace Common.ODX
{
    /// <summary>
    /// Each dictionary counts update events per "origin_updated" key, so the int value is how many
    /// times that pair was recorded, not a version number.
    /// </summary>
    public class TODXUpdateLog : TSuper
    {
        // Liste les éléments ODX qui ont été mis à jour quand 
        // l'odx a eu sa mise à jour de données du serveur
        // format : IdVersionOrigin_IdVersionFinale TString. Par exemple 1 a été modifié, et est devenu le 23.
        // donc une clé de la forme x_y avec x la version d'origine et y la version modifiée associée.
        // y vaut 0 si il n'est pas modifié
        // on a donc x_0 dans le cas normal
        public readonly TDictionary<TString, int> DicoUpdateImage = new TDictionary<TString, int>();
        public readonly TDictionary<TString, int> DicoUpdateAnimation = new TDictionary<TString, int>();
        public readonly TDictionary<TString, int> DicoUpdateSound = new TDictionary<TString, int>();
        public readonly TDictionary<TString, int> DicoUpdateFX = new TDictionary<TString, int>();
        public readonly TDictionary<TString, int> DicoUpdateUnitType = new TDictionary<TString, int>();
        public readonly TDictionary<TString, int> DicoUpdateMap = new TDictionary<TString, int>();

        /// <summary>
        /// Key must contain an underscore; a key without one makes array[1] throw. A non-numeric
        /// part leaves its out value at 0 because TryParse fails silently.
        /// </summary>
        public void DecodeKey(string key, out int idVerOrigin, out int idVerUpdated)
        {
            string[] array = key.Split('_');
            int.TryParse(array[0], out idVerOrigin);
            int.TryParse(array[1], out idVerUpdated);
        }

        public void AddUpdateImage(int originIdVer, int updatedIdVer)
        {
            // Key format "x_y", e.g. origin 1 updated to 23 gives "1_23"; an unchanged entry gives
            // "1_0".
            string key = originIdVer + "_" + updatedIdVer;
            // First occurrence starts the count at 1; repeats of the same pair increment it, so
            // duplicates are counted rather than rejected.
            if (!DicoUpdateImage.ContainsKey(key))
            {
                DicoUpdateImage[key] = 1;
                return;
            }
            DicoUpdateImage[key] = DicoUpdateImage[key] + 1;
        }

        public void AddUpdateAnimation(int originIdVer, int updatedIdVer)
        {
            string key = originIdVer + "_" + updatedIdVer;
            if (!DicoUpdateAnimation.ContainsKey(key))
            {
                DicoUpdateAnimation[key] = 1;
                return;
            }
            DicoUpdateAnimation[key] = DicoUpdateAnimation[key] + 1;
        }

        public void AddUpdateSound(int originIdVer, int updatedIdVer)
        {
            string key = originIdVer + "_" + updatedIdVer;
            if (!DicoUpdateSound.ContainsKey(key))
            {
                DicoUpdateSound[key] = 1;
                return;
            }
            DicoUpdateSound[key] = DicoUpdateSound[key] + 1;
        }

        public void AddUpdateFX(int originIdVer, int updatedIdVer)
        {
            string key = originIdVer + "_" + updatedIdVer;
            if (!DicoUpdateFX.ContainsKey(key))
            {
                DicoUpdateFX[key] = 1;
                return;
            }
            DicoUpdateFX[key] = DicoUpdateFX[key] + 1;
        }

        public void AddUpdateUnitType(int originIdVer, int updatedIdVer)
        {
            string key = originIdVer + "_" + updatedIdVer;
            if (!DicoUpdateUnitType.ContainsKey(key))
            {
                DicoUpdateUnitType[key] = 1;
                return;
            }
            DicoUpdateUnitType[key] = DicoUpdateUnitType[key] + 1;
        }

        public void AddUpdateMap(int originIdVer, int updatedIdVer)
        {
            string key = originIdVer + "_" + updatedIdVer;
            if (!DicoUpdateMap.ContainsKey(key))
            {
                DicoUpdateMap[key] = 1;
                return;
            }
            DicoUpdateMap[key] = DicoUpdateMap[key] + 1;
        }

    }
}
