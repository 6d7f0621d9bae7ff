/*
 * A singleton kept across scenes: Play2DSound plays a one-shot through its own AudioSource, while
 * Play3DSound waits in a coroutine and then plays the clip at a world position through a temporary
 * source.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 播放游戏音效, 从主界面开始一直存在.
/// </summary>
public class XM_SoundManager : MonoBehaviour
{
	public static XM_SoundManager Instance;
	public static float SoundVolume = XM_Data.SoundVolume;	//音效大小

	AudioSource myAudioSource;

	void Awake ()
	{
		Instance = this;
		DontDestroyOnLoad (gameObject);
		myAudioSource = GetComponent<AudioSource> ();
	}

	public void Play2DSound (AudioClip clip, float volume)
	{
		myAudioSource.PlayOneShot (clip, volume);
	}

	//延迟delay秒在position处播放
	public void Play3DSound (Vector3 position, AudioClip clip, float volume, float delay)
	{
		StartCoroutine (Play3DSoundAt (position, clip, volume, delay));
	}

	IEnumerator Play3DSoundAt (Vector3 position, AudioClip clip, float volume, float delay)
	{
		// WaitForSeconds counts scaled time, so the delay stretches while timeScale is 0.
		yield return new WaitForSeconds (delay);
		AudioSource.PlayClipAtPoint (clip, position, volume);
	}
}
