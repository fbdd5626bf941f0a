using UnityEngine;
using TMPro;

/// <summary>
/// An active order: its goal's kind, the count still to collect, and a completion animation on its
/// own Animator.
/// </summary>
public class CustomerOrder : UpcomingOrder
{
	public TextMeshPro label;
	public SingleCollectionGoal collectionGoal;

	private int numItems;

	public void LoadGoal(BaklavaGoal goal) {
		LoadType(((CollectionGoal)goal).descriptor);
	}

	public void UpdateNumItems(int amount) {
		numItems = amount;
		label.text = "" + amount;
	}

	// Called when a collected item reaches this order.
	public void HandlePieceCollected(GameItem item) {
		UpdateNumItems(numItems - 1);
		collectionGoal.HandleGameItemCollected(item);
		if (numItems == 0) {
			GetComponent<Animator>().SetTrigger("Complete");
		}
	}

	public float TimeLeftForCompleteAnimation() {
		AnimatorStateInfo state = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		if (!state.IsName("Complete")) {
			return(0);
		}
		return((1 - state.normalizedTime) * state.length);
	}

	// Bottles and pizza slices land on the icon.
	public Vector3 TargetPosition() {
		return(icon.transform.position);
	}
}
