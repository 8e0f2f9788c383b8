/*
 * Unity animation loader that, after the base class has initialized the cache for a version,
 * clears that version's SortedKeys.
 */
using Message.Image;
using Message.Map;
using Player.Loader;
using Client.Loader;
using UnityEngine;
using Common.Base;
using Client.Particle;
using Common.Geom;

namespace Loader
{
    public class TAnimationLoaderUnity : TAnimationLoader
    {        
        protected override void AfterCacheInitialized(int idVer)
        {
            base.AfterCacheInitialized(idVer);

            m_Cache[idVer].SortedKeys.Clear();
        }

     

        public TAnimationLoaderUnity()
     
        {
        }
    }
}
