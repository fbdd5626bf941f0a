/*
 * Publishes its instance through shared in Awake and holds the AudioManager that plays the game's
 * sounds.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
	public static UIController shared;

	public AudioManager audioManager;

	private void Awake() {
		shared = this;
	}
}
