using System;
using System.Linq;

namespace Common.ODX
{
    /// <summary>
    /// Represente une base de données ODX
    /// </summary>
    public class TODXDatabase : TSuper
    {
        /// <summary>
        /// Two maps are kept in step so lookup works both by name and by object; AddObject and
        /// Clear are the only writers.
        /// </summary>
        private Common.Generic.TDictionary<Common.Base.TString, TSuper> m_DicoNameToObject;
        private Common.Generic.TDictionary<TSuper, string> m_DicoObjectToName;

        /// <summary>
        /// Constructeur d'une base de données
        /// </summary>
        public TODXDatabase()
        {
            m_DicoNameToObject = new Common.Generic.TDictionary<Common.Base.TString, TSuper>();
            m_DicoObjectToName = new Common.Generic.TDictionary<TSuper, string>();
        }

        /// <summary>
        /// Récupère l'object a partir du nom
        /// </summary>
        /// <param name="sKey">Le nom de l'objet particulier</param>
        public TSuper GetObject(Common.Base.TString sKey)
        {
            // Indexes the dictionary directly, so a missing name is handled by TDictionary's
            // indexer; use GetObject_IFP to get null instead.
            return m_DicoNameToObject[sKey];
        }

        /// <summary>
        /// Récupère l'objet d'un type T a partir du nom
        /// </summary>
        /// <typeparam name="T">Le type de la classe</typeparam>
        /// <param name="sKey">Le nom de l'objet particulier</param>
        /// <returns>L'objet que l'on souhaitait</returns>
        public T GetObject<T>(Common.Base.TString sKey) where T : TSuper
        {
            TSuper obj = GetObject(sKey);
            // Returns null when the stored object is not a T, so a null result does not prove the
            // name is absent.
            return obj as T;
        }


        /// <summary>
        /// Retourne l'object par son nom ou null si absent
        /// </summary>
        /// <param name="sKey">Le nom de l'objet particulier</param>
        public TSuper GetObject_IFP(Common.Base.TString sKey)
        {
            // Checks first so an absent name yields null rather than going through the indexer.
            if (HasObject(sKey) == true)
                return m_DicoNameToObject[sKey];

            return null;
        }

        /// <summary>
        /// Retourne le nom d'un objet ou null si absent
        /// </summary>
        /// <param name="obj">L'objet recherché</param>
        internal string GetObjectName_IFP(TSuper obj)
        {
            string name;
            if (m_DicoObjectToName.TryGetValue(obj, out name))
                return name;

            return null;
        }


        /// <summary>
        /// Retourne si la base de données contient un objet
        /// </summary>
        /// <param name="sKey">Le nom de l'objet particulier</param>
        public bool HasObject(Common.Base.TString sKey)
        {
            return m_DicoNameToObject.ContainsKey(sKey);
        }

        /// <summary>
        /// Ajout d'un objet à la base de données, l'objet est identifié par son nom dans la base. Si le nom est déjà
        /// utilisé, l'objet est écrasé
        /// </summary>
        /// <param name="sKey">Le nom de l'objet particulier</param>
        /// <param name="obj">La classe héritée de TSuper représentant l'objet </param>
        public void AddObject(Common.Base.TString sKey, TSuper obj)
        {
            // Overwriting a name removes the previous object's entry from the reverse map when it
            // was registered under that name.
            TSuper previous;
            string previousName;
            if (m_DicoNameToObject.TryGetValue(sKey, out previous)
                && m_DicoObjectToName.TryGetValue(previous, out previousName)
                && previousName == (string)sKey)
                m_DicoObjectToName.Remove(previous);
            m_DicoNameToObject[sKey] = obj;
            // If the same object is added under a second name, the reverse map keeps only the
            // latest name while both names still resolve to it.
            m_DicoObjectToName[obj] = (string)sKey;
        }

        /// <summary>
        /// Retourne si la base de données contient l'objet
        /// </summary>
        /// <param name="obj">L'objet recherché</param>
        public bool ContainsObject(TSuper obj)
        {
            return m_DicoObjectToName.ContainsKey(obj);
        }

        /// <summary>
        /// Récupère l'ensemble des objets de la base de données
        /// </summary>
        /// <param name="odx">Le Odx</param>
        /// <param name="onlyCommon">Ne retenir que les objets des types communs</param>
        public Common.Generic.TList<TSuper> RetrieveAllObject(TODX odx, bool onlyCommon)
        {
            // Enumerates the reverse map, so each object appears once even if it was stored under
            // several names.
            Common.Generic.TList<TSuper> list = new Common.Generic.TList<TSuper>(m_DicoObjectToName.Count);
            foreach (TSuper obj in m_DicoObjectToName.Keys)
            {
                // Objects whose type is not registered are always kept, whatever onlyCommon says;
                // otherwise onlyCommon keeps only types whose data is marked IsCommon.
                if (!odx.IsTypeRegistered(obj.GetType()) || !onlyCommon || odx.GetTypeData(obj.GetType()).IsCommon)
                    list.Add(obj);
            }
            return list;
        }

        /// <summary>
        /// Récupère les objets de la base de données dont le type est dans la liste
        /// </summary>
        /// <param name="odx">Le Odx</param>
        /// <param name="typeList">La liste des types retenus</param>
        public Common.Generic.TList<TSuper> RetrieveAllObject(TODX odx, Common.Generic.TList<Type> typeList)
        {
            Common.Generic.TList<TSuper> list = new Common.Generic.TList<TSuper>(m_DicoObjectToName.Count);
            foreach (TSuper obj in m_DicoObjectToName.Keys)
            {
                // Matches the exact runtime type only, so a subclass of a listed type is not kept.
                if (typeList.Contains(obj.GetType()))
                    list.Add(obj);
            }
            return list;
        }

        /// <summary>
        /// Vide la base de données
        /// </summary>
        public void Clear()
        {
            m_DicoObjectToName.Clear();
            m_DicoNameToObject.Clear();
        }
}
}
