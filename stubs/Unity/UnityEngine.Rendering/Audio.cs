// Stand-in for Unity's AudioSource and AudioClip (the engine can't be had here): no sound is made; a source
// counts as playing from Play/PlayOneShot until its clip's length has passed on Time.time, or until Stop.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        // Unity's way to make a clip in code (the app's clips are assets a scene builder provides).
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        private float m_PlayingUntil = float.NegativeInfinity;

        public AudioClip clip { get; set; }

        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get { return Time.time < m_PlayingUntil; }
        }

        public void Play()
        {
            StartPlaying(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            StartPlaying(clip);
        }

        public void Stop()
        {
            m_PlayingUntil = float.NegativeInfinity;
        }

        private void StartPlaying(AudioClip playing)
        {
            if (playing == null || !isActiveAndEnabled)
                return;
            float end = Time.time + playing.length;
            if (end > m_PlayingUntil)
                m_PlayingUntil = end;
        }
    }
}
