// Stands in for Plugin.SimpleAudioPlayer: this machine has no sound device, so the player keeps the loaded sound and its playing state only.
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Loop { get; set; }
        bool IsPlaying { get; }
        bool Load(Stream audioStream);
        void Play();
        void Stop();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new SimpleAudioPlayer();

        class SimpleAudioPlayer : ISimpleAudioPlayer
        {
            byte[] sound;

            public bool Loop { get; set; }
            public bool IsPlaying { get; private set; }

            public bool Load(Stream audioStream)
            {
                Stop();
                sound = null;
                if (audioStream == null) return false;
                var copy = new MemoryStream();
                audioStream.CopyTo(copy);
                sound = copy.ToArray();
                return sound.Length > 0;
            }

            /// <summary>With no sound device the length is unknown, so a sound plays until Stop.</summary>
            public void Play() => IsPlaying = sound?.Length > 0;

            public void Stop() => IsPlaying = false;
        }
    }
}
