/*
 * Hands an AudioSource to the AudioManager singleton to play, looping when m_bNeedLoop is set;
 * Awake stores the latest instance in m_pIns.
 */
using UnityEngine;

public class MusicController : MonoBehaviour {

    public AudioSource[] m_audioSource;
    public bool m_bNeedLoop = true;

	void Start () 
    {
	}

    public static MusicController m_pIns = null;

    void Awake()
    {
        m_pIns = this;
    }

    public void PlayMusicByIndex(int MusicIndex)
    {
        // MusicIndex is one-based, so 1 plays element 0; 0 or a value above the array length
        // throws.
        if ((m_audioSource[MusicIndex - 1] != null) && (AudioManager.m_pIns != null))
        {
            AudioManager.m_pIns.SetSourceAndPlay(m_audioSource[MusicIndex-1],m_bNeedLoop);
        }
    }

    public void PlayOriginalMusic()
    {
        // Plays this object's own AudioSource instead of the array.
        AudioSource tAudioSource = (AudioSource)gameObject.GetComponent(typeof(AudioSource));
        if ((tAudioSource != null) && (AudioManager.m_pIns != null))
        {
            AudioManager.m_pIns.SetSourceAndPlay(tAudioSource, m_bNeedLoop);
        }
    }
}
