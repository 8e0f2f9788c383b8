namespace Common.Generic
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Usefull for statistics on Dictionary of much data
	/// </summary>
	public class TDictionary<T, U>: Dictionary<T, U>
	{
		public TDictionary(): base()
		{
			TSuper.AddAllocateCounter_IFN(this.GetType());
			TSuper.IncHeapCounter(this);
		}

		public TDictionary(int capacity)
			: base(capacity)
		{
			TSuper.AddAllocateCounter_IFN(this.GetType());
			TSuper.IncHeapCounter(this);
		}

		// Je n'aime pas
		public U RandomValue()
		{
			foreach (U u in this.Values)
			{
				return u;
			}
			return default(U);
		}

		public bool IsEqual(TDictionary<T, U> other, IComparer<U> valueComparer)
		{
			// Matching counts plus every key of other being present and equal means the key sets
			// are identical.
			if (other.Count != this.Count)
			{
				return false;
			}
			foreach (T t in other.Keys)
			{
				if (this.ContainsKey(t) == false)
				{
					return false;
				}

				U u = this[t];
				if (valueComparer.Compare(u, other[t]) != 0)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Calls through a Dictionary&lt;T,U&gt; reference bypass these new members and so skip the
		/// statistics.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			TSuper.RemoveFromBigContainerStatistics_IFN(this, this.Count);
		}

		// la methode Remove n'est pas virtuelle dans Dictionary
		// on re-implemente donc completement la methode
		public new bool Remove(T key)
		{
			bool b = base.Remove(key);
			TSuper.RemoveFromBigContainerStatistics_IFN(this, this.Count);
			return b;
		}

		// la methode Add n'est pas virtuelle dans Dictionary
		// on re-implemente donc completement la methode
		public new void Add(T key, U value)
		{
			base.Add(key, value);
			TSuper.AddToBigContainerStatistics_IFN(this, this.Count);
		}

		// Pour le set, on re-initialise puisqu'il se peut que plusieurs Add soient consecutifs et que la valeur
		// du Count soit toujours la meme
		// ainsi, on peut faire 3 add sans que le value ne change,
		// on initialise donc toujours apres l'acces du set.
		public new U this[T key]
		{
			get { return base[key]; }

			set
			{
				base[key] = value;
				TSuper.AddToBigContainerStatistics_IFN(this, this.Count);
			}
		}
	}
}
