/*
 * Plays the attached audio one second after Start, at the shared sound volume read once.
 */
using UnityEngine;

public class XM_HomeMusic : MonoBehaviour
{   
	public AudioSource myAudioSource;
	void Start ()
	{
		myAudioSource.volume = XM_SoundManager.SoundVolume;
		Invoke("PlayHomeMusic", 1);
	}

	void PlayHomeMusic ()
	{
		myAudioSource.Play();		
	}
}
