using UnityEngine;

/// <summary>
/// What the player has done in the level; the top panel and GameController share one.
/// </summary>
public class LevelStats : MonoBehaviour
{
	public int score;
	public int tilesCollected;
	public int piecesCollected;
	public int pizzaSlicesCollected;
	public int ordersCompleted;

	public int TentativeNumStars() {
		LevelData levelData = GameController.shared.levelData;
		if (score >= levelData.scoreForThreeStars) {
			return(3);
		}
		if (score >= levelData.scoreForTwoStars) {
			return(2);
		}
		return(score >= levelData.scoreForOneStar ? 1 : 0);
	}

	public void RecordTileCollected(Tile aTile) {
		tilesCollected++;
	}

	public void RecordPieceCollected(Piece aPiece) {
		piecesCollected++;
	}

	public void RecordPizzaSliceCollected(PizzaSlice aSlice) {
		pizzaSlicesCollected++;
	}

	public void RecordOrderCompleted(BaklavaGoal goal) {
		ordersCompleted++;
	}
}
