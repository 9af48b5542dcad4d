using UnityEngine;

public class AudioManager : MonoBehaviour
{
	AudioSource m_MusicSource;
	public float m_MusicVolume = 0.35f;
	public float m_SoundVolume = 1f;

	public bool m_bEnablePlay = true;
    
	public static AudioManager m_pIns = null;

	private void Awake()
	{
		m_pIns = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
	}

	public void UpdateMusicVolume(float volume)
	{
		// Changes smaller than 0.01 are ignored, so tiny slider moves neither store the value nor
		// touch the source.
		if(Mathf.Abs(m_MusicVolume-volume)<0.01)
		{
			return;
		}
		m_MusicVolume = volume;
		if(null==m_MusicSource)
		{
			Debug.Log("null == m_MusicSource!!!");
			return;
		}
        m_MusicSource.volume = volume;
        // Only a volume above 0.1 starts music that has stopped; at or below it, or while the music
        // plays or is paused, the volume is applied but playback is left as it is.
        if (volume > 0.1 && m_bEnablePlay && !m_MusicSource.isPlaying)
        {
            m_MusicSource.Play();
        }
	}

	/// <summary>
	/// 刷新音效音量
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void UpdateSoundVolume(float volume)
	{
		m_SoundVolume = volume;
	}

	/// <summary>
	/// 设置播放器
	/// </summary>
	/// <param name="audioSource">Audio source.</param>
	/// <param name="IsLoop">If set to <c>true</c> is loop.</param>
	public void SetSourceAndPlay(AudioSource audioSource, bool IsLoop)
	{
		if (audioSource != null)
		{
			// The previous music source is stopped first, so only one music source plays at a
			// time.
			if (m_MusicSource != null)
				m_MusicSource.Stop();
			m_MusicSource = audioSource;
			audioSource.loop = IsLoop;
			audioSource.volume = m_MusicVolume;
			audioSource.Play();
		}
		else
			Debug.LogError("audioSource at SetSource in AudioManager");
	}

	/// <summary>
	/// 静音
	/// </summary>
	/// <param name="able">If set to <c>true</c> able.</param>
	public void SetMute(bool able)
	{
		if (null == m_MusicSource)
		{
			return;
		}
		m_MusicSource.mute = able;
	}

	/// <summary>
	/// 暂停
	/// </summary>
	/// <param name="able">If set to <c>true</c> able.</param>
	public void SetPause(bool able)
	{
		// m_bEnablePlay holds the last applied state, so repeated calls with the same value do
		// nothing; with no music source the flag is left unchanged.
		if (m_bEnablePlay == able)
		{
			return;
		}
		if (m_MusicSource == null)
		{
			return;
		}
		if (able)
		{
			m_MusicSource.Play();
		}
		else
		{
			m_MusicSource.Pause();
		}
		m_bEnablePlay = able;
	}

	void Update()
	{

	}
}
