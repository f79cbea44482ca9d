/*
 * Lists the three states a handle reports for playback.
 */
namespace GameUtils.Audio
{
    public enum PlaybackState
    {
        Stopped,
        Playing,
        Paused
    }
}
