/*
 * Base for one step of a loading sequence: Load is called repeatedly until it returns true, and
 * the step's own Load sees isFirstCall true only on the first call.
 */
using Common.Base;
using Common.Interface;

namespace Loader
{
    public abstract class TLoadStep : TSuper
    {
        private bool m_IsStarted;

        protected bool m_IsFinished;


        public bool IsFinished
        {
            get { return m_IsFinished; }
        }

        public bool Load(ILog logger, out string error)
        {
            m_IsFinished = Load(!m_IsStarted, logger, out error);
            m_IsStarted = true;
            return m_IsFinished;
        }

        protected abstract bool Load(bool isFirstCall, ILog logger, out string error);
    }
}
