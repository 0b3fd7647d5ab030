// Stand-in for the Unity engine's audio: AudioSource, AudioClip and AudioMixer. A plain stand-in
// written from the game's calls, not Unity itself: no sound is made, but a playing source advances
// its time with the frame clock and stops at its clip's end unless it loops.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		/// Seconds; a placeholder clip has the length its prefab gives it.
		public float length;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float time;

		bool m_playing;
		float m_delay;

		/// True from the end of a PlayDelayed's delay until the source stops.
		public bool isPlaying { get { return m_playing && m_delay <= 0f; } }

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			m_playing = clip != null;
			m_delay = delay;
			time = 0f;
		}

		public void Stop()
		{
			m_playing = false;
			time = 0f;
		}

		void Update()
		{
			if (!m_playing) {
				return;
			}
			float step = Time.unscaledDeltaTime;
			if (m_delay > 0f) {
				m_delay -= step;
				step = m_delay < 0f ? -m_delay : 0f;
			}
			time += step * pitch;
			if (time >= clip.length) {
				if (loop && clip.length > 0f) {
					time %= clip.length;
				} else {
					Stop();
				}
			}
		}
	}
}

namespace UnityEngine.Audio
{
	/// Nothing is mixed here: every exposed parameter is taken and dropped.
	public class AudioMixer : Object
	{
		public bool SetFloat(string name, float value) { return true; }
	}
}
