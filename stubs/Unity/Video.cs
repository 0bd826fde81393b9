// Stand-in for Unity (UnityEngine.Video): a player that runs through its clip's frames at 30 fps.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>A placeholder clip has 60 frames.</summary>
        public ulong frameCount { get { return 60; } }
    }

    /// <summary>Play advances frame on the frame loop up to frameCount - 1, then stops.</summary>
    public class VideoPlayer : Behaviour
    {
        double position;

        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying { get; private set; }
        public long frame { get; private set; }
        public ulong frameCount { get { return clip == null ? 0 : clip.frameCount; } }

        public double time
        {
            get { return position; }
            set { position = value; frame = (long)(value * 30); }
        }

        public void Play()
        {
            if (frame >= (long)frameCount - 1) time = 0;
            isPlaying = true;
            if (!Host.videos.Contains(this)) Host.videos.Add(this);
        }

        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        internal void Tick(float deltaTime)
        {
            long last = (long)frameCount - 1;
            if (!isPlaying || dead || frame >= last)
            {
                isPlaying = false;
                Host.videos.Remove(this);
                return;
            }
            time = position + deltaTime;
            if (frame > last) frame = last;
        }
    }
}
