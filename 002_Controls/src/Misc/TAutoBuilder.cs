/*
 * Holds a static list of four scene asset paths and static, parameterless entry points named for
 * web player and Android builds; each entry point has an empty body.
 */
using UnityEngine;
using Common.Helper;
using Common.Generic;

namespace Misc
{
    public class TAutoBuilder : TSuper
    {
        #region Constructors (1)

        public TAutoBuilder()
        {
        }

        #endregion Constructors


        private static string[] m_Scenes = new string[] { "Assets/scenePageStart.unity", "Assets/scenePlayerSolo.unity", "Assets/sceneLoading.unity", "Assets/sceneLoadingNoAd.unity" };

        public static void PerformBuildWebPlayer()
        {
        }
    
        public static void PerformBuildAndroid()
        {
        }

        public static void PerformBuildAndroid2()
        {
        }

        public static void PerformBuildAndroid3()
        {
        }
    }
}
