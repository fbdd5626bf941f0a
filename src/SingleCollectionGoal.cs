/*
 * Bounces the attached Animator whenever a game item is collected, if it is idle.
 */
using UnityEngine;

public class SingleCollectionGoal : MonoBehaviour 
{
	private Animator animator;

	public void HandleGameItemCollected(GameItem item) {
		// Triggers only from layer 0's Default state, so collections during a bounce don't queue
		// extra bounces.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Default")) {
			animator.SetTrigger("Bounce");
		}
	}
	
	private void Awake() {
		animator = GetComponent<Animator>();
	}
}
