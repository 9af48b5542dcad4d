/*
 * Plays short sound effects through a pool of AudioSource components taken from this GameObject in
 * Start. A clip is looked up by name in m_SoundArray and played on the first idle source; when
 * every source is busy, a source holding the clip named "Coins" is taken over instead. Volume
 * comes from AudioManager's static instance whenever it exists. The index of the last source used
 * lets FadeLastSound ramp that source and stop it. Playback calls must come after Start, because
 * m_SoundSources is only filled there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SoundController : MonoBehaviour
{
	public	AudioClip[]		m_SoundArray;

	private AudioSource[]	m_SoundSources;
	static public SoundController m_pIns = null;

	/// <summary>
	/// 上次声音播放器
	/// </summary>
	private int m_LastSoundUsePlayerIndex = -1;

	void Start()
	{
		m_SoundSources = gameObject.GetComponents<AudioSource>();
	}

	void Awake()
	{
		m_pIns = this;
	}

	#region 

	/// <summary>
	/// 需要过滤的声音
	/// </summary>
	IList<string> filterFruitNameLst = new List<string>() {"Apple","Banana","Cherry","Pear","Watermelon"};

	/// <summary>
	/// 通过声音名称获取声音
	/// </summary>
	/// <returns>The sound clip by name.</returns>
	/// <param name="_soundName">Sound name.</param>
	public AudioClip GetSoundClipByName(string _soundName)
	{
		AudioClip audioC = null;
		// The loop has no break, so when two clips share a name the later one in the array is
		// returned; no match returns null.
		for (int i = 0; i < m_SoundArray.Length; i++)
		{
			if(m_SoundArray[i].name.Equals(_soundName))
			{
				audioC = m_SoundArray[i];
			}
			else
			{
				
			}
		}

		return audioC;
    }

	/// <summary>
	/// 根据声音音频播放
	/// </summary>
	/// <param name="_audioClip">Audio clip.</param>
	public void PlaySound(AudioClip _audioClip)
	{

        if (_audioClip == null)
        {
            Debug.LogError("AudioClip Is Null!!!");
            return;
        }
		// Sounds are skipped only when both the sound and the music volume are exactly zero.
		if(AudioManager.m_pIns != null && AudioManager.m_pIns.m_SoundVolume == 0 && AudioManager.m_pIns.m_MusicVolume == 0)
		{
			return;
		}

		int index = 0;

		/// <summary>
		/// 多次触碰水果时实现循环播放水果音效
		/// </summary>
        if(filterFruitNameLst.Contains(_audioClip.name))
        {
            index = 0;
			// For the listed fruit names, a source already playing the same clip makes the call
			// return, so repeated touches do not stack copies.
			while(index< m_SoundSources.Length)
			{
				//播放无声音
				if(null == m_SoundSources[index].clip)
				{
					index++;
				}
				else
				{
					if ((m_SoundSources[index].clip).Equals(_audioClip)&&m_SoundSources[index].isPlaying)
					{
						return;
					}
					else
					{
						index++;
					}
				}
			}
        }

		index = 0;
		// Sources are tried in component order, and the first idle one gets the clip and the
		// current sound volume.
		while(index< m_SoundSources.Length)
		{
			if (!m_SoundSources[index].isPlaying)
			{
                if ((AudioManager.m_pIns != null ))
                {
                    m_SoundSources[index].volume = AudioManager.m_pIns.m_SoundVolume;
                }
				
				m_SoundSources[index].clip = _audioClip;
				m_SoundSources[index].Play();

				/// <summary>
				/// 获取上次声音播放器
				/// </summary>
				m_LastSoundUsePlayerIndex = index;
				return;
			}
			else
			{
				index++;
            }
        }
		/// <summary>
		/// 当声音播放器播放声音个数大于声音数量时覆盖硬币声音
		/// </summary>
		if(index == m_SoundSources.Length)
		{
			// Only the first source whose clip is named "Coins" is reused; if none holds it, the
			// new sound is dropped.
			for (int i = 0; i < m_SoundSources.Length; i++)
			{
			
				if((m_SoundSources[i].clip).name == "Coins")
				{
					if ((AudioManager.m_pIns != null))
		            {
		                m_SoundSources[i].volume = AudioManager.m_pIns.m_SoundVolume;
		            }
					
					m_SoundSources[i].clip = _audioClip;
					m_SoundSources[i].Play();

					/// <summary>
					/// 获取上次声音播放器
					/// </summary>
					m_LastSoundUsePlayerIndex = i;
					return;
				}
			}
		}



	}

	public void PlaySoundByName(string _soundName )
	{
        // The first "Coins" request stores the looked-up clip and plays it below; later requests,
        // "Coins" included, take the else branch and look the clip up again.
        if (coinCache == null && _soundName.Equals("Coins"))
        {
            coinCache = m_pIns.GetSoundClipByName(_soundName);
        }
        else
        {
			AudioClip _audioClip = GetSoundClipByName(_soundName);
            if (_audioClip == null)
            {
                return;
            }
            PlaySound(_audioClip);
            return;
        }

        PlaySound(coinCache);
    }

    private AudioClip coinCache;

    /// <summary>
    /// 停止播放指定声音音频
    /// </summary>
    /// <param name="_audioClip">Audio clip.</param>
    public void StopSound(AudioClip _audioClip)
	{
        if (_audioClip == null)
        {
            Debug.LogError("AudioClip Is Null!!!");
            return;
        }
		int index = 0;
		while(index < m_SoundSources.Length)
		{
			//播放状态的音频源，且播放音效要和入参音效一致
			if (m_SoundSources[index].isPlaying && ((m_SoundSources[index].clip).name) == (_audioClip.name))
			{
				m_SoundSources[index].Stop();
			}
			index++;
		}
	}

	/// <summary>
	/// 淡出上次播放的声音
	/// </summary>
	/// <param name="volumeTo">Volume to.</param>
	/// <param name="time">Time.</param>
	public void FadeLastSound(float volumeTo, float time)
	{
		if (m_LastSoundUsePlayerIndex >= 0)
		{
			StartCoroutine(FadeAudio(volumeTo, time, m_LastSoundUsePlayerIndex));
		}
	}

	IEnumerator FadeAudio(float volumeTo, float time, int soundUsePlayerIndex)
	{
		// The fade starts from the global sound volume, not the source's current volume.
		if (AudioManager.m_pIns != null)
			m_SoundSources[soundUsePlayerIndex].volume = AudioManager.m_pIns.m_SoundVolume;
        // From 1 to 0 over 2 seconds gives a speed of -0.5 per second; once the volume reaches or
        // falls below the target, it is clamped and the source stopped.
        float speed = (volumeTo - m_SoundSources[soundUsePlayerIndex].volume) / (time);
        while (time > 0 && m_SoundSources[soundUsePlayerIndex].volume > 0)
        {
			m_SoundSources[soundUsePlayerIndex].volume += (speed * Time.deltaTime);
			if (m_SoundSources[soundUsePlayerIndex].volume <= volumeTo)
			{
				m_SoundSources[soundUsePlayerIndex].volume = volumeTo;
				m_SoundSources[soundUsePlayerIndex].Stop();

                break;
            }
			time -= Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

	#endregion     
}
