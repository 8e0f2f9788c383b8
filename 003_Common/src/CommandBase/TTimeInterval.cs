/*
 * Models how long a command can take as a minimum and maximum duration plus an atomic flag, with
 * -1 used as the marker for an unbounded end. The factories build the four shapes: infinite (-1,
 * -1), atomic (0, 0 and flagged), a plain interval, and unknown (0, -1). SequenceWith,
 * ParallelWith, ConcurrentWith, OrWith and Multiply combine intervals into a new value and leave
 * both operands untouched. Save and Load copy the three raw fields to and from the ODX-tagged
 * TSaveTimeInterval, so the -1 markers survive the round trip unchanged.
 */
using Common.ODX;

namespace Common.CommandBase
{
	/// <summary>
	/// Holds the same three values as TTimeInterval's private fields, so that Save and Load can
	/// copy them one for one.
	/// </summary>
	public class TSaveTimeInterval: TSuper
	{
		[ODX] public bool IsAtomic;
		[ODX] public double MinDuration;
		[ODX] public double MaxDuration;
	}

	/// <summary>
	/// A default-constructed value has min 0, max 0 and is not atomic, so it reads as a constant
	/// zero-length interval rather than as atomic.
	/// </summary>
	public struct TTimeInterval
	{
		private bool m_IsAtomic;
		private double m_MinDuration;
		private double m_MaxDuration;

		public bool IsAtomic {
			get {
				return m_IsAtomic;
			}
		}

		public bool IsInfinite {
			get {
				// Both ends must be -1. CreateUnknown has max -1 but min 0, so it is not infinite,
				// although CanBeInfinite is true for it.
				return m_MinDuration == -1 && m_MaxDuration == -1;
			}
		}

		public double MinDuration {
			get {
				return m_MinDuration;
			}
		}

		public double MaxDuration {
			get {
				return m_MaxDuration;
			}
		}

		public bool CanBeInfinite {
			get {
				// Also true for an infinite interval, because only the max is tested.
				return m_MaxDuration == -1;
			}
		}

		public bool IsConstant {
			get {
				// IsAtomic is not checked, so CreateAtomic (0, 0) counts as constant, and so does
				// CreateInterval(2, 2).
				return !IsInfinite && !CanBeInfinite && m_MinDuration == m_MaxDuration;
			}
		}

		public void GetInternalDescription(out bool isAtomic, out double minDuration, out double maxDuration)
		{
			isAtomic = m_IsAtomic;
			minDuration = m_MinDuration;
			maxDuration = m_MaxDuration;
		}

		private bool CheckInvariant()
		{
			bool isAtomic = m_IsAtomic;
			return true;
		}

		public static TTimeInterval CreateInfinite()
		{
			return new TTimeInterval { m_IsAtomic = false, m_MaxDuration = -1, m_MinDuration = -1 };
		}

		public static TTimeInterval CreateAtomic()
		{
			return new TTimeInterval { m_IsAtomic = true, m_MaxDuration = 0, m_MinDuration = 0 };
		}

		public static TTimeInterval CreateInterval(double min, double max)
		{
			return new TTimeInterval { m_IsAtomic = false, m_MaxDuration = max, m_MinDuration = min };
		}

		public static TTimeInterval CreateUnknown()
		{
			return new TTimeInterval { m_IsAtomic = false, m_MaxDuration = -1, m_MinDuration = 0 };
		}

		/// <summary>
		/// Models one interval running after the other, so the mins add and the maxes add. For
		/// example, (1, 3) then (2, 5) gives (3, 8). An unbounded max on either side makes the
		/// result's max -1. Pairing an atomic interval with a non-atomic one falls through to the
		/// sums, where the atomic (0, 0) adds nothing.
		/// </summary>
		public TTimeInterval SequenceWith(TTimeInterval timeInterval)
		{
			if (this.IsInfinite || timeInterval.IsInfinite) {
				return CreateInfinite();
			}
			if (this.IsAtomic && timeInterval.IsAtomic) {
				return CreateAtomic();
			}
			TTimeInterval rez = new TTimeInterval();
			rez.m_IsAtomic = false;
			if (this.CanBeInfinite || timeInterval.CanBeInfinite) {
				rez.m_MaxDuration = -1;
			}
			else {
				rez.m_MaxDuration = MaxDuration + timeInterval.MaxDuration;
			}
			rez.m_MinDuration = MinDuration + timeInterval.MinDuration;
			return rez;
		}

		/// <summary>
		/// Models both intervals running at once and finishing together, so each end is the larger
		/// of the two. For example, (1, 3) with (2, 5) gives (2, 5).
		/// </summary>
		public TTimeInterval ParallelWith(TTimeInterval timeInterval)
		{
			if (this.IsInfinite || timeInterval.IsInfinite) {
				return CreateInfinite();
			}
			if (this.IsAtomic && timeInterval.IsAtomic) {
				return CreateAtomic();
			}
			TTimeInterval rez = new TTimeInterval();
			rez.m_IsAtomic = false;
			if (this.CanBeInfinite || timeInterval.CanBeInfinite) {
				rez.m_MaxDuration = -1;
			}
			else {
				rez.m_MaxDuration = System.Math.Max(MaxDuration, timeInterval.MaxDuration);
			}
			rez.m_MinDuration = System.Math.Max(MinDuration, timeInterval.MinDuration);
			return rez;
		}

		/// <summary>
		/// Models the result ending as soon as either side ends. An atomic side wins outright, and
		/// an infinite or unbounded side defers to the other side's values. For example, (1, 3)
		/// with an infinite interval gives max 3 from the else-if branch and min 1 from the
		/// IsInfinite branch, so the result is (1, 3).
		/// </summary>
		public TTimeInterval ConcurrentWith(TTimeInterval timeInterval)
		{
			if (this.IsAtomic || timeInterval.IsAtomic) {
				return CreateAtomic();
			}
			if (this.IsInfinite && timeInterval.IsInfinite) {
				return CreateInfinite();
			}
			TTimeInterval rez = new TTimeInterval();
			rez.m_IsAtomic = false;
			if (this.CanBeInfinite && timeInterval.CanBeInfinite) {
				rez.m_MaxDuration = -1;
			}
			else if (this.CanBeInfinite) {
				rez.m_MaxDuration = timeInterval.MaxDuration;
			}
			else if (timeInterval.CanBeInfinite) {
				rez.m_MaxDuration = this.MaxDuration;
			}
			else {
				rez.m_MaxDuration = System.Math.Min(MaxDuration, timeInterval.MaxDuration);
			}
			if (this.IsInfinite) {
				rez.m_MinDuration = timeInterval.MinDuration;
			}
			else if (timeInterval.IsInfinite) {
				rez.m_MinDuration = this.MinDuration;
			}
			else {
				rez.m_MinDuration = System.Math.Min(MinDuration, timeInterval.MinDuration);
			}
			return rez;
		}

		// La max des mins et la max des max
		public TTimeInterval OrWith(TTimeInterval timeInterval)
		{
			// If either side can be unbounded, the result is CreateUnknown (0, -1), and the
			// bounded side's min is dropped. One atomic side with one non-atomic side falls
			// through to the bounded maxima.
			if (this.IsAtomic && timeInterval.IsAtomic) {
				return CreateAtomic();
			}
			if (this.IsInfinite && timeInterval.IsInfinite) {
				return CreateInfinite();
			}
			if (! this.CanBeInfinite && ! timeInterval.CanBeInfinite) {
				double max = System.Math.Max(MaxDuration, timeInterval.MaxDuration);
				double min = System.Math.Max(MinDuration, timeInterval.MinDuration);
				return CreateInterval(min, max);
			}
			return CreateUnknown();
		}

		/// <summary>
		/// Scales both ends by Number, so (1, 3) * 4 gives (4, 12). An unknown max stays -1 while
		/// the min is still scaled.
		/// </summary>
		public TTimeInterval Multiply(int Number)
		{
			if (this.IsAtomic) {
				return CreateAtomic();
			}
			if (this.IsInfinite) {
				return CreateInfinite();
			}
			if (this.CanBeInfinite) {
				TTimeInterval rez = CreateUnknown();
				rez.m_IsAtomic = false;
				rez.m_MaxDuration = -1;
				rez.m_MinDuration = Number * m_MinDuration;
				return rez;
			}
			return CreateInterval(Number * MinDuration, Number * MaxDuration);
		}

		/// <summary>
		/// Returns "Infinite", "Atomic", the min alone when constant, or "min-max" with "Infinite"
		/// standing in for an unbounded max.
		/// </summary>
		public string DebugString()
		{
			if (this.IsInfinite) {
				return "Infinite";
			}
			if (this.IsAtomic) {
				return "Atomic";
			}
			string min = MinDuration.ToString();
			string max;
			if (this.CanBeInfinite) {
				max = "Infinite";
			}
			else {
				max = MaxDuration.ToString();
			}
			if (this.IsConstant) {
				return min;
			}
			return min + "-" + max;
		}

		public TSaveTimeInterval Save()
		{
			return new TSaveTimeInterval { IsAtomic = this.m_IsAtomic, MinDuration = this.m_MinDuration, MaxDuration = this.m_MaxDuration };
		}

		public static TTimeInterval Load(TSaveTimeInterval save)
		{
			return new TTimeInterval { m_IsAtomic = save.IsAtomic, m_MinDuration = save.MinDuration, m_MaxDuration = save.MaxDuration };
		}
	}
}
