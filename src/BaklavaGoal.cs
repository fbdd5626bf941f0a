using UnityEngine;

public enum GoalType { Piece, Cookie, Tile, Toast, Bottle, PizzaSlice }

/// <summary>
/// One order of a level: how many items of its kind are still to collect.
/// </summary>
public abstract class BaklavaGoal
{
	public GoalType goalType;
	public int itemsToCollect;
	public int orderID;

	// The panel works on copies, so the level's goals stay as loaded.
	public BaklavaGoal Clone() {
		return((BaklavaGoal)MemberwiseClone());
	}

	public abstract bool AcceptsPiece(Piece aPiece);

	public bool AcceptsTile(Tile aTile) {
		return(goalType == GoalType.Tile);
	}

	public bool AcceptsToast(GameObject toast) {
		return(goalType == GoalType.Toast);
	}

	public bool AcceptsBottle(Bottle bottle) {
		return(goalType == GoalType.Bottle);
	}

	public bool AcceptsSlice(PizzaSlice aSlice) {
		return(goalType == GoalType.PizzaSlice);
	}

	public void DidCollect() {
		itemsToCollect--;
	}

	public bool IsComplete() {
		return(itemsToCollect <= 0);
	}

	public bool ShouldAddCookie() {
		return(goalType == GoalType.Cookie && itemsToCollect > 0);
	}
}
