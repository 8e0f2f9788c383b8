/*
 * An animation cache entry. The constructor sorts the given key list by Key, using this class as
 * the comparer, then copies it in that order into SortedArray as (IdVer, Key) pairs. Both
 * collections therefore share the same ascending order. IsPingPong is stored as given.
 */
using System;

using Common.Avatar;
using Common.CommandBase;
using Common.Generic;

using Message.Animation;

namespace Client.Loader {
	public class TAnimationCacheElement : TCacheElement, System.Collections.Generic.IComparer<TMsgStructAnimationKey> {
		public readonly TList<TMsgStructAnimationKey> SortedKeys;
		public readonly bool IsPingPong;
		public readonly TStructAnimationKey[] SortedArray;

		public TAnimationCacheElement (int idVer, int id, int version, TList<TMsgStructAnimationKey> keys, string name, string keyWords, int idUser, bool isPingPong) : base (idVer, id, version, name, keyWords, idUser) {
			SortedKeys = keys;
			IsPingPong = isPingPong;

			SortedKeys.Sort (this);

			SortedArray = new TStructAnimationKey [SortedKeys.Count];
			int index = 0;
			foreach (TMsgStructAnimationKey msg in SortedKeys) {
				SortedArray [index] = new TStructAnimationKey (msg.MessageIdVerIdVer.IdVer, msg.Key);
				index++;
				}
			}

		public int Compare (TMsgStructAnimationKey x, TMsgStructAnimationKey y) {
			return x.Key.CompareTo (y.Key);
			}
		}
	}
