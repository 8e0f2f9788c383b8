/*
 * Caches animation clips per Resources folder in a static two-level dictionary keyed by folder and
 * clip name, so each folder is scanned once for the life of the program.
 */
using Common.Generic;
using UnityEngine;

namespace Misc
{
    public class TAnimationClipLoader
    {
        #region Constructors (1)

        public TAnimationClipLoader()
        {
        }

        #endregion Constructors

        #region Methods (1)

        // Public Static Methods (1) 



        private static TDictionary<string, TDictionary<string, AnimationClip>> m_Dico = new TDictionary<string, TDictionary<string, AnimationClip>>();
      
        /// <summary>
        /// The first call for a model loads everything under that Resources path and keeps only
        /// AnimationClips; a folder with none still gets an empty entry and isn't scanned again.
        /// Unknown names return null; clips sharing a name keep the last one loaded.
        /// </summary>
        public static AnimationClip GetOrCreateAnimationClip(string model, string anim)
        {
            if (!m_Dico.ContainsKey(model))
            {
                m_Dico[model] = new TDictionary<string, AnimationClip>();
                Loader.TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "Load anim directory: " + model);
                object[] objs = Resources.LoadAll(model);
                foreach (object x in objs)
                {
                    if (x is AnimationClip)
                    {
                        AnimationClip ac = x as AnimationClip;
                        Loader.TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "Load anim: " + ac.name);
                        m_Dico[model][ac.name] = ac;
                    }    
                }
            }
            if (m_Dico[model].ContainsKey(anim))
            {
                return m_Dico[model][anim];
            }
            return null;
        }

        #endregion Methods


    }
}
