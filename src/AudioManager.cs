using UnityEngine;

/// <summary>
/// The game's sound player: plays its clips through the AudioSource beside it.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public AudioClip cupcakeBake;

	public void PlaySound(AudioClip clip) {
		GetComponent<AudioSource>().PlayOneShot(clip);
	}
}
