/*
 * Plain level settings: the goals in order, optional move and time limits, and the score each star
 * needs.
 */
using System.Collections.Generic;

public class LevelData
{
	public List<BaklavaGoal> goals = new List<BaklavaGoal>();
	public bool doesHaveMoveLimit;
	public int movesLeft;
	public bool doesHaveTimeLimit;
	public float timeLeft;
	public int scoreForOneStar;
	public int scoreForTwoStars;
	public int scoreForThreeStars;
}
