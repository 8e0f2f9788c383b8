/*
 * Callback that receives a closed action log item together with its world.
 */
namespace Common.World
{
    public interface IOnActionLogItemClosed
    {
        void OnActionLogItemClosed(TActionLogItem actionLogItem, TWorld world);
    }
}
