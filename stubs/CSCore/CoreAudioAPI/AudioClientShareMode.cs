// Stand-in for CSCore's audio client share mode, with the one member GameUtils.Audio uses.
namespace CSCore.CoreAudioAPI
{
    public enum AudioClientShareMode
    {
        Shared
    }
}
