/*
 * Toggles the sound, vibration and music settings from UI buttons. Each method flips the active
 * state of the GameObject it is given and saves a matching PlayerPrefs flag, so the object's state
 * and the saved value always change together.
 */
using UnityEngine;
using UnityEngine.UI;

public class Muter : MonoBehaviour
{
	public void MuteSound(GameObject Off)
	{
		if (!Off.activeSelf)
		{
			// Becoming active stores 1, which OnclickSounds and PlayerController read as sound on.
			PlayerPrefs.SetInt("Sound", 1);
			Off.SetActive(true);
		}
		else
		{
			PlayerPrefs.SetInt("Sound", 0);
			Off.SetActive(false);
		}
		PlayerPrefs.Save();
	}

	public void VibrationOff(GameObject Off)
	{
		if (!Off.activeSelf)
		{
			PlayerPrefs.SetInt("Vibrate", 1);
			// Vibrates once when the setting is turned on.
			Handheld.Vibrate();
			Off.SetActive(true);
		}
		else
		{
			PlayerPrefs.SetInt("Vibrate", 0);
			Off.SetActive(false);
		}
		PlayerPrefs.Save();
	}

	public void Musicoff(GameObject Off)
	{
		if (!Off.activeSelf)
		{
			GameObject.Find("bgMusic").GetComponent<AudioSource>().volume = 1f;
			Off.SetActive(true);
		}
		else
		{
			GameObject.Find("bgMusic").GetComponent<AudioSource>().volume = 0;
			Off.SetActive(false);
		}
		// The cast stores exactly 1 or 0, because the volume was just set to one of those two
		// values.
		PlayerPrefs.SetInt("Music", (int)GameObject.Find("bgMusic").GetComponent<AudioSource>().volume);
		PlayerPrefs.Save();
	}
}
