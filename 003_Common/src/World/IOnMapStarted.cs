/*
 * Parameterless callback fired when a map starts.
 */
namespace Common.World
{
    public interface IOnMapStarted
    {
        void OnMapStarted();
    }
}
