/*
 * Declares callbacks raised when map loading starts and when it ends.
 */
using Message.Directory;

namespace Player.Map
{
    public delegate void OnMapLoadingStarted();

    public delegate void OnMapLoadingEnded(TMsgStructDirectoryItem backgroundImage, int limitPixelDefinition, byte[] compressedMinimapOrNull);

}
