/*
 * Holds debug switches in a lazily created singleton. The ODX attributes mark each boolean field
 * with a tip for the object editor, which the debug panel's Config section binds to this instance.
 */
using Common.Base;
using Common.ODX;

namespace InGameDebug
{
    /// <summary>
    /// Debug config accessible by everyone including ODX.
    /// </summary>
	public class TDebugConfig : TSuper
    {
        private static TDebugConfig m_This;

        [ODXConstraintIsBooleanAttribute(Tip = "Hide FOW?")]
        [ODXAttribute]
        public bool HideFOW;

       [ODXConstraintIsBooleanAttribute(Tip = "Show InGame perfs?")]
		[ODXAttribute]
		public bool InGamePerf;

        [ODXConstraintIsBooleanAttribute(Tip = "Show InGame perfs?")]
		[ODXAttribute]
		public bool InGameLongFrames;

		[ODXAttribute]
		[ODXConstraintIsBooleanAttribute(Tip = "Show InGame allocations?")]
		public bool InGameAlloc;

        [ODXConstraintIsBooleanAttribute(Tip = "Show InGame all allocations stacks?")]
		[ODXAttribute]
		public bool InGameAllocDetails;

		[ODXConstraintIsBooleanAttribute(Tip = "Fixed Frame Rate?")]
		[ODXAttribute]
		public bool FixedFrameRate;

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static TDebugConfig GetSingleton()
        {
            if (m_This == null)
            {
                m_This = new TDebugConfig();
            }
            return m_This;
        }

        /// <summary>
        /// Returns a constant 128 and does not depend on any field.
        /// </summary>
        public int FOWGranularity()
        {
            return 128;
        }
    }
}
