/*
 * Collects dynamic info items under two indexes: one keyed by a TDynamicInfoKey that carries an
 * icon, a display order and a life-or-mana flag, and one keyed by a plain integer id. Both
 * dictionaries are created once in the constructor and filled through AddItem. IsEqual compares
 * two collections entry by entry.
 */
namespace Common.Unit
{
    public class TDynamicInfo : TSuper
    {
        private readonly Common.Generic.TDictionary<TDynamicInfoKey, TDynamicInfoItem> m_Dico;

        public Common.Generic.TDictionary<TDynamicInfoKey, TDynamicInfoItem> Dico
        {
            get
            {
                return m_Dico;
            }
        }

        private readonly Common.Generic.TDictionary<int, TDynamicInfoItem> m_Dico2;
        
        /// <summary>
        /// Assigning through the indexer replaces any item already stored under the same key rather
        /// than adding a duplicate.
        /// </summary>
        public void AddItem(TDynamicInfoKey key, TDynamicInfoItem item)
        {
            m_Dico[key] = item;
        }

        public void AddItem(int idImageVer, TDynamicInfoItem item)
        {
            m_Dico2[idImageVer] = item;
        }

        public Common.Generic.TDictionary<int, TDynamicInfoItem> Dico2
        {
            get
            {
                return m_Dico2;
            }
        }

        public TDynamicInfo()
        {
            m_Dico = new Generic.TDictionary<TDynamicInfoKey, TDynamicInfoItem>();
            m_Dico2= new Generic.TDictionary<int,TDynamicInfoItem>();
        }
        
        /// <summary>
        /// Two collections are equal when both dictionaries have the same counts and every key here
        /// maps, in the other, to an item that IsEqual accepts. Equal counts plus every key being
        /// found means the key sets match, so no reverse pass is needed. A null other gives false.
        /// </summary>
        public bool IsEqual(TDynamicInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.Dico.Count != Dico.Count ||
                other.Dico2.Count != Dico2.Count)
            {
                return false;
            }

            foreach (TDynamicInfoKey key in Dico.Keys)
            {
                TDynamicInfoItem value;
                bool b = other.Dico.TryGetValue(key, out value);
                if (b == false)
                {
                    return false;
                }

                if (Dico[key].IsEqual(value) == false)
                {
                    return false;
                }
            }
            
            foreach (int key in Dico2.Keys)
            {
                TDynamicInfoItem value;
                bool b = other.Dico2.TryGetValue(key, out value);
                if (b == false)
                {
                    return false;
                }

                if (Dico2[key].IsEqual(value) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
