// Stand-in for Unity's video player (UnityEngine.Video.VideoPlayer): values kept, nothing plays.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public string url { get; set; }
        public void Play() { }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }
    }
}
