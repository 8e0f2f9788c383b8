/*
 * A loading step that reports success with no error, so it finishes on its first call.
 */
using Common.Interface;

namespace Loader
{
    public class TLoadStepWaitOneFrame : TLoadStep
    {
        public TLoadStepWaitOneFrame()
        {
        }

        protected override bool Load(bool isFirstCall, ILog logger, out string error)
        {
            error = null;
            return true;
        }
    }
}
