/*
 * Accumulates a double weight per key and reports keys from heaviest to lightest, stopping once a
 * cumulative percentage of the total is passed. Hit adds to one key and to the running total.
 * HitWithStack builds a key from a message, optionally followed by the current call stack, and may
 * sample only some calls. Both reports copy the entries into ObjectToCounter pairs and sort them
 * with the class's own Compare.
 */
namespace Common.Generic
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Diagnostics;
	using System.Globalization;
	using Common.Helper;

	// Une paire type objet counter
	public class ObjectToCounter<T> where T: class
	{
		private T m_Object;
		public T Object
		{
			get { return m_Object; }
		}
		private double m_Counter;
		public double Counter
		{
			get { return m_Counter; }
		}

		public ObjectToCounter(T t, double counter)
		{
			m_Object = t;
			m_Counter = counter;
		}
	}

	// un dictionnaire d'objet avec un count
	public class TDicoHitCounter<T>: IComparer<ObjectToCounter<T>> where T: class
	{
		private Dictionary<T, double> m_Dico;
		private Random m_Random;
		/// <summary>
		/// Sum of every weight passed to Hit; Clear does not reset it, since Clear only empties the
		/// dictionary.
		/// </summary>
		private double m_HitCount;
		public double HitCount
		{
			get { return m_HitCount; }
		}
		private bool m_KeepAllocateStack;
		private bool m_KeepOnlyAFewDataUsingARandom;

		public TDicoHitCounter(bool keepAllocateStack, bool keepOnlyAFewDataUsingARandom)
		{
			m_Dico = new Dictionary<T, double>();
			m_Random = new Random();
			m_KeepAllocateStack = keepAllocateStack;
			m_KeepOnlyAFewDataUsingARandom = keepOnlyAFewDataUsingARandom;
		}

		public int Count
		{
			get { return m_Dico.Count; }
		}

		public void Hit(T t, double nb)
		{
			if (m_Dico.ContainsKey(t) == false)
			{
				m_Dico[t] = 0;
			}
			m_Dico[t] = m_Dico[t] + nb;
			m_HitCount += nb;
		}

		public void HitWithStack(string str, int nb)
		{
			if (m_KeepAllocateStack)
			{
				// With sampling on, Next(100000) gives 0 to 99999 and only the 1000 multiples of
				// 100 pass, so about one call in a hundred is recorded.
				if (m_KeepOnlyAFewDataUsingARandom == false || m_Random.Next(100000) % 100 == 0)
				{
					StackTrace stackTrace = new StackTrace();
					StringBuilder sb = new StringBuilder();
					sb.AppendLine(str);
					// Appending the formatted stack makes each distinct call path a separate key.
					sb.AppendLine(THelperStackFrame.TraceStack(stackTrace));
					this.Hit(sb.ToString() as T, nb);
				}
			}
			else
			{
				this.Hit(str as T, nb);
			}
		}

		// Pourcentage, T,  nb
		public string OutputAsString(double firstPercent)
		{
			// Each line reads "percent%, count: object". With counts 50, 30 and 20 and
			// firstPercent 60, the first line brings the cumulative share to 50% and the second to
			// 80%, which passes 60, so two lines are written.
			List<ObjectToCounter<T>> list = new List<ObjectToCounter<T>>();
			double totalCounter = 0;
			foreach (T k in m_Dico.Keys)
			{
				list.Add(new ObjectToCounter<T>(k, m_Dico[k]));
				totalCounter += m_Dico[k];
			}

			// renvoit un compare pas tres fiable pour les doubles
			list.Sort(this);

			StringBuilder sb = new StringBuilder();
			double cumul = 0;
			foreach (ObjectToCounter<T> otc in list)
			{
				cumul += otc.Counter;
				double d = otc.Counter * 100 / totalCounter;
				sb.AppendLine(d.ToString("F2", CultureInfo.InvariantCulture) + "%, " + otc.Counter + ": " + otc.Object.ToString());
				if (totalCounter != 0 && (100 * cumul / totalCounter) > firstPercent)
				{
					break;
				}
			}

			return sb.ToString();
		}

		// renvoit la liste 
		public List<KeyValuePair<T, double>> OutputAsList(double firstPercent)
		{
			List<ObjectToCounter<T>> list = new List<ObjectToCounter<T>>();
			double totalCounter = 0;
			foreach (T k in m_Dico.Keys)
			{
				list.Add(new ObjectToCounter<T>(k, m_Dico[k]));
				totalCounter += m_Dico[k];
			}
			// renvoit un compare pas tres fiable pour les doubles
			list.Sort(this);

			List<KeyValuePair<T, double>> outputList = new List<KeyValuePair<T, double>>();
			double cumul = 0;
			foreach (ObjectToCounter<T> otc in list)
			{
				// Keys with a count of zero or less are left out of both the list and the
				// cumulative sum.
				if (otc.Counter > 0)
				{
					cumul += otc.Counter;
					outputList.Add(new KeyValuePair<T, double>(otc.Object, otc.Counter));
					if (totalCounter != 0 && ((100 * cumul) / totalCounter) > firstPercent)
					{
						break;
					}
				}
			}
			return outputList;
		}

		public int Compare(ObjectToCounter<T> x, ObjectToCounter<T> y)
		{
			// The arguments are swapped to sort by descending count; equal counts fall back to
			// ascending order of the objects' ToString text.
			int compare = y.Counter.CompareTo(x.Counter);
			if (compare == 0)
			{
				compare = x.Object.ToString().CompareTo(y.Object.ToString());
			}
			return compare;
		}

		public void Clear()
		{
			m_Dico.Clear();
		}
	}
}
