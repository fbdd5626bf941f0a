/*
 * Holds the level's data, stats and panel, and marks the game over on a win or a loss, logging the
 * result with the star count; Awake publishes the instance through shared.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
	public static GameController shared;

	public LevelData levelData;
	public LevelStats levelStats;
	public TopPanel currentPanel;
	public bool gameover;

	public void LevelWon(int score) {
		gameover = true;
		Debug.Log("Level won: score " + score + ", " + levelStats.TentativeNumStars() + " stars");
	}

	public void LevelLost(bool hasRestartButton) {
		gameover = true;
		Debug.Log("Level lost" + (hasRestartButton ? ", restart offered" : ""));
	}

	private void Awake() {
		shared = this;
	}
}
