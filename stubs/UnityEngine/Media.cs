// Stand-in for the Unity engine: sprites and audio clips are blank placeholders made by the host;
// an AudioSource only writes to the console the clip that it plays.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        float playingUntil;

        // True for the length of the clip last played.
        public bool isPlaying
        {
            get { return Time.time < playingUntil; }
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Debug.Log("Sound: " + clip.name);
            playingUntil = Time.time + clip.length;
        }

        public void Stop()
        {
            playingUntil = 0f;
        }
    }
}
