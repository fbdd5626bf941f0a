/*
 * Holds the panel's background sprites and the extra-time label prefab, reachable through shared
 * once Awake has run.
 */
using UnityEngine;

public class GameResources : MonoBehaviour
{
	public static GameResources shared;

	public GameObject timeAnimationPrefab;
	public Sprite topBackground;
	public Sprite topCaravan;
	public Sprite topCaravanCounter;

	private void Awake() {
		shared = this;
	}
}
