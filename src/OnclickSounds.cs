/*
 * Plays a click clip when its Button is pressed, but only while the Sound preference is 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnclickSounds : MonoBehaviour
{
	/// <summary>
	/// Looks the component up on every access; Start adds one before any use.
	/// </summary>
	private AudioSource AudioSource { get { return GetComponent<AudioSource>(); } }
	public AudioClip AudioClip;
	void Start()
	{
		gameObject.AddComponent<AudioSource>();
		AudioSource.clip = AudioClip;
		AudioSource.playOnAwake = false;
		gameObject.GetComponent<Button>().onClick.AddListener(OnClickListener);
	}

	private void OnClickListener()
	{
		// GetInt returns 0 for a missing key, so clicks stay silent until Sound has been saved as
		// 1.
		if (PlayerPrefs.GetInt("Sound") == 1)
        {
			PlaySound();
			Debug.Log("Sound ON");
		}
		else
		{
			Debug.Log("Sound OFF");
		}
	}

	private void PlaySound()
	{
		AudioSource.PlayOneShot(AudioClip);
	}
}
