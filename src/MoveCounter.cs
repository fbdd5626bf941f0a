/*
 * Fires the LastFiveMoves trigger on the Animator beside it, which is looked up once in Awake.
 */
using UnityEngine;

public class MoveCounter : MonoBehaviour
{
	private Animator animator;

	public void PlayLastFiveMovesAnimation() {
		animator.SetTrigger("LastFiveMoves");
	}

	private void Awake() {
		animator = GetComponent<Animator>();
	}
}
