using System;
using System.Threading;

namespace Common.Generic
{
    /// <summary>
    /// Base class for pooled objects: the finalizer puts the instance back in a shared static cache
    /// and GetOrCreate hands it out again.
    /// </summary>
    public class TPooled<T> : TSuper
        where T : class, new()
    {
        // Cache
        static TList<T> mCache = new TList<T>();

		public TPooled()
		{
		}

        /// <summary>
        /// Returns a cached instance when one is available, otherwise a new T. The lock is needed
        /// because finalizers run on a separate thread.
        /// </summary>
        public static T GetOrCreate()
		{
			T Retour;

			// Thread safe
            lock (mCache)
			{
				// Any cache remaining ?
				if (mCache.Count > 0)
				{
					// Set
					Retour = mCache.RemoveLastAndReturnIt();
				}
				else
				{
                    Retour = new T();
                }

				// Return
				return Retour;
			}
		}

		/// <summary>
		/// The instance becomes reachable again through mCache, and re-registering makes the
		/// finalizer run again on its next collection.
		/// </summary>
		~TPooled()
		{
			// Thread safe
			lock (mCache)
			{
                // Add
                mCache.Add(this as T);
            }

            // Reregister for future collection
            GC.ReRegisterForFinalize(this);
        }
    }
}
