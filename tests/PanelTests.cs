/*
 * Each test types setup commands, starts a level in a fresh scene, drives it with further
 * commands, and then checks the printed panel line, the log or the scene objects themselves.
 * Console output goes to a StringWriter, so Logged can count lines the game writes, such as
 * GameController's outcome lines and sound lines. Start and Run wrap Scene.Run, and InState reads
 * an Animator's current state.
 */
using System;
using System.IO;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test lays out a level in the start's own scene and plays it through the panel.
public class PanelTests
{
	private readonly StringWriter log = new StringWriter();

	public PanelTests()
	{
		// xUnit builds a new instance for each test, so each test begins with an empty log.
		Console.SetOut(log);
	}

	private static Scene Start(params string[] level)
	{
		Scene scene = new Scene();
		foreach (string line in level)
		{
			scene.Run(line);
		}
		// Start comes last, so every setup line is already in the LevelData when Build runs.
		scene.Run("start");
		return scene;
	}

	// Runs the commands and returns what the last one printed.
	private static string Run(Scene scene, params string[] commands)
	{
		string shown = null;
		foreach (string command in commands)
		{
			shown = scene.Run(command);
		}
		// Null when no commands are given or when the last one printed nothing.
		return shown;
	}

	private int Logged(string text)
	{
		// Matches line starts, so "Level" counts both won and lost lines.
		return log.ToString().Split('\n').Count(l => l.StartsWith(text));
	}

	private static bool InState(Animator animator, string state)
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	[Fact]
	public void SetUpLaysOutOrdersUpcomingOrdersAndBackgrounds()
	{
		Scene scene = Start("moves 20", "goal red 3", "goal blue 2", "goal tile 4", "goal cookie 1", "goal slice 2");
		// Only three goals become orders; the cookie and slice goals wait on the board, and "20
		// (0.7)" is the move count at scale 0.7.
		Assert.Equal("label 20 (0.7) | orders: red 3 @-1.50, blue 2 @0.00, tile 4 @1.50 | upcoming: cookie, slice | board shown | bar 0.00, 0 stars | playing", scene.Show());
		GameTopPanel panel = scene.panel;
		// The expected x is half the 5.625 world width minus 0.5, which is 2.3125.
		Assert.Equal(5.625f / 2 - 0.5f, panel.upcomingOrdersBoard.transform.position.x, 3);
		Assert.Same(GameResources.shared.topBackground, panel.topBackgroundRenderer.sprite);
		Assert.Same(GameResources.shared.topCaravan, panel.caravanTopRenderer.sprite);
		Assert.Same(GameResources.shared.topCaravanCounter, panel.caravanCounterRenderer.sprite);
		// The expected height is 5 - 3.2 - 0.32 = 1.48.
		Assert.Equal(5 - 3.2f - 1.6f * 0.2f, panel.GetTopPanelHeight(), 3);
		// With a single goal nothing is upcoming, so the board is expected hidden.
		Assert.Contains("board hidden", Start("goal red 1").Show());
	}

	[Fact]
	public void MovesCountDownAddAndLose()
	{
		Scene scene = Start("moves 7", "goal red 1");
		Animator counter = scene.panel.moveCounterScript.GetComponent<Animator>();
		// From 7 moves, one move leaves 6 without the warning, and the next leaves 5 and plays
		// LastFiveMoves.
		Assert.StartsWith("label 6 (0.7)", Run(scene, "move"));
		Assert.False(InState(counter, "LastFiveMoves"));
		scene.Run("move");
		Assert.True(InState(counter, "LastFiveMoves"));
		// 5 + 2 = 7, and the bonus is expected to take one back, leaving 6; six more moves then
		// reach 0 and the end loses.
		Assert.StartsWith("label 7 ", Run(scene, "addmoves 2"));
		Assert.StartsWith("label 6 ", Run(scene, "bonus"));
		Assert.EndsWith("playing", Run(scene, "end"));
		string shown = Run(scene, "move", "move", "move", "move", "move", "move", "end");
		Assert.StartsWith("label 0 ", shown);
		Assert.EndsWith("game over", shown);
	}

	[Fact]
	public void TimerCountsDownStopsAddsAndLoses()
	{
		Scene scene = Start("time 90", "goal red 1");
		Assert.StartsWith("label 1:30 (0.4)", scene.Show());
		// 89.5 seconds shows as 1:29, so whole seconds are expected to round down.
		Assert.StartsWith("label 1:29 ", Run(scene, "wait 0.5"));
		// Neither a pause nor disabled input is expected to let the timer run; only the final wait
		// of 1 second counts, giving 88.5 and 1:28.
		Assert.StartsWith("label 1:29 ", Run(scene, "pause", "wait 2"));
		Assert.StartsWith("label 1:29 ", Run(scene, "resume", "input off", "wait 2"));
		Assert.StartsWith("label 1:28 ", Run(scene, "input on", "wait 1"));
		// 88.5 + 10 = 98.5 shows 1:38, and the bonus is expected to bring it to 1:32.
		Assert.StartsWith("label 1:38 ", Run(scene, "addtime 10"));
		Assert.StartsWith("label 1:32 ", Run(scene, "bonus"));
		// 93 seconds is more than the roughly 92.5 left, so the timer stops at 0:00 and the level
		// is lost.
		string shown = Run(scene, "wait 93");
		Assert.StartsWith("label 0:00 ", shown);
		Assert.EndsWith("game over", shown);
	}

	[Fact]
	public void ItemsGoToTheFirstActiveOrderOfTheirKind()
	{
		Scene scene = Start("goal red 1", "goal tile 1", "goal bottle 1", "goal toast 1");
		// Red is the first order, at (-1.5, 4.2); green has no goal, so it is not collected.
		Assert.StartsWith("collected, target -1.50 4.20\n", scene.Run("piece red"));
		Assert.StartsWith("not collected", scene.Run("piece green"));
		Assert.StartsWith("collected, target 0.00 4.20\n", scene.Run("tile"));
		Assert.StartsWith("collected, target 1.50 4.30\n", scene.Run("bottle"));
		// The toast goal is fourth and still upcoming, so no active order takes a toast.
		Assert.StartsWith("not collected", scene.Run("toast"));
		Assert.Contains("orders: red 0 @-1.50, tile 0 @0.00, bottle 0 @1.50 |", scene.Run("slice"));
		LevelStats stats = scene.controller.levelStats;
		// The stats are expected to count items whether or not they were collected: two pieces
		// (red and green), one tile, and one slice with no slice goal.
		Assert.Equal(new[] { 2, 1, 1 }, new[] { stats.piecesCollected, stats.tilesCollected, stats.pizzaSlicesCollected });
	}

	[Fact]
	public void CompletedOrdersMakeRoomAndTheLastOneWins()
	{
		Scene scene = Start("moves 5", "goal red 1", "goal blue 1", "goal tile 1", "goal cookie 1");
		// Once red is done and 1.5 seconds pass, the three remaining orders move left, cookie
		// leaves the board, and the empty board hides.
		Assert.Contains("orders: blue 1 @-1.50, tile 1 @0.00, cookie 1 @1.50 | upcoming:  | board hidden", Run(scene, "piece red", "move", "end", "wait 1.5"));
		Assert.EndsWith("game over", Run(scene, "piece blue", "tile", "piece cookie", "move", "end"));
		// Two of the five moves are used, so the expected score 3 equals the moves left.
		Assert.Equal(1, Logged("Level won: score 3,"));
	}

	[Fact]
	public void ScoreFillsTheStarBar()
	{
		Scene scene = Start("moves 5", "stars 100 200 300", "goal red 1");
		// Scores add up: 150 gives one star, 200 gives two, and 1200 overflows the bar, which
		// StarBar clamps to 1.00. The 0.5-second wait lets the 0.3-second fill tween finish.
		Assert.Contains("bar 0.45, 1 stars", Run(scene, "score 150", "wait 0.5"));
		Assert.Contains("bar 0.60, 2 stars", Run(scene, "score 50", "wait 0.5"));
		Assert.Contains("bar 1.00, 3 stars", Run(scene, "score 1000", "wait 0.5"));
	}

	[Fact]
	public void ExtraTimePieceGivesFiveSecondsUntilGameOver()
	{
		Scene scene = Start("time 30", "goal red 1");
		ExtraTimePiece piece = scene.extraTimePiece;
		scene.Run("explode");
		Assert.Equal(1, Logged("sound: cupcakeBake"));
		Assert.True(InState(piece.glowAnimator, "Glow"));
		Assert.True(InState(piece.GetComponent<Animator>(), "ExtraTimeWon"));
		// One explosion is expected to play the bake sound, the glow and win animations, both
		// particles, and a "+5" label.
		Assert.True(piece.dustParticle.activeSelf && piece.starParticle.activeSelf);
		ExtraTimeAnimation label = UnityEngine.Object.FindObjectsOfType<ExtraTimeAnimation>().Single();
		Assert.Equal("+5", label.GetComponent<TMPro.TextMeshPro>().text);
		scene.Run("wait 0.5");
		Assert.True(label.transform.position.y > piece.transform.position.y);
		// Frame by frame, to see the label as it is when it is destroyed: faded out and shrunk
		for (int frame = 0; frame < 100 && UnityEngine.Object.FindObjectsOfType<ExtraTimeAnimation>().Any(); frame++)
		{
			// At most 100 frames of 0.02 seconds, which is two seconds, end as soon as the label
			// is gone.
			scene.Run("wait 0.02");
		}
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<ExtraTimeAnimation>());
		Assert.Equal(0f, label.GetComponent<TMPro.TextMeshPro>().color.a, 3);
		Assert.Equal(0.1f, label.transform.localScale.x, 3);
		// The 5 seconds are expected only after the label is gone: about 30 seconds minus the time
		// waited, plus 5, shows 0:33.
		Assert.StartsWith("label 0:33 ", Run(scene, "wait 0.2"));
		Assert.Equal(scene.panel.MoveDisplayPosition().y, label.transform.position.y, 3);

		Piece below = new GameObject("Piece").AddComponent<Piece>();
		below.gameObject.AddComponent<SpriteRenderer>().sortingOrder = 3;
		piece.SortAbove(below);
		// SortAbove puts the piece one above the neighbour's order 3, and the test expects that 4
		// on the timer sprite's renderer.
		Assert.Equal(4, piece.timerSprite.renderer.sortingOrder);

		scene.controller.gameover = true;
		// Once the game is over, an explosion is expected to add no time and play no second sound.
		Assert.StartsWith("label 0:33 ", Run(scene, "explode", "wait 2"));
		Assert.Equal(1, Logged("sound: cupcakeBake"));
	}

	[Fact]
	public void CollectedItemBouncesTheOrderIcon()
	{
		Scene scene = Start("goal red 2");
		scene.Run("piece red");
		Assert.True(InState(scene.panel.GetOrders()[0].icon.GetComponent<Animator>(), "Bounce"));
	}

	[Fact]
	public void BoardQuestionsAnswerFromTheGoals()
	{
		Scene scene = Start("goal red 1", "goal tile 2", "goal tile 1", "goal cookie 1");
		GameTopPanel panel = scene.panel;
		// The cookie goal is fourth and not yet active, so no cookie is wanted until red is done
		// and the orders shift.
		Assert.False(panel.ShouldAddCookie());
		// Tile goals come back in the order typed, with their counts 2 and 1.
		Assert.Equal(new[] { 2, 1 }, panel.GetGoalsWithType(GoalType.Tile).Select(g => g.itemsToCollect));
		Assert.Equal(4, panel.NumGoalsLeft());
		Assert.Equal(3, panel.GetOrders().Count(o => o != null));
		Assert.Equal(4.3f, panel.GetGlobalPositionForOrder(1).y, 3);
		// -2.2 is the move counter's local x with the panel at x 0.
		Assert.Equal(-2.2f, panel.MoveDisplayPosition().x, 3);
		Run(scene, "piece red", "move", "end");
		Assert.True(panel.ShouldAddCookie());
		Assert.Equal(3, panel.NumGoalsLeft());
	}

	[Fact]
	public void OneCompletedOrderAmongSixShiftsTheRest()
	{
		Scene scene = Start("goal red 1", "goal blue 1", "goal green 1", "goal yellow 1", "goal purple 1", "goal orange 1", "goal tile 1");
		// The completed middle order leaves; green and yellow shift left, and purple comes in from
		// the board.
		Assert.Contains("orders: red 1 @-1.50, green 1 @0.00, yellow 1 @1.50 | upcoming: purple, orange, tile | board shown",
			Run(scene, "piece blue", "move", "end", "wait 1.5"));
	}

	[Fact]
	public void TwoCompletedOrdersShiftTheRestTwice()
	{
		Scene scene = Start("goal red 1", "goal blue 1", "goal green 1", "goal yellow 1", "goal purple 1", "goal orange 1", "goal tile 1");
		// Two orders done in one move free two slots: blue, yellow and purple become active, and
		// orange and tile stay upcoming.
		Assert.Contains("orders: blue 1 @-1.50, yellow 1 @0.00, purple 1 @1.50 | upcoming: orange, tile | board shown",
			Run(scene, "piece red", "piece green", "move", "end", "wait 1.5"));
	}

	[Fact]
	public void TwoAndOneOrdersAreCentred()
	{
		// Two orders are expected at -0.90 and 1.05, and a single order at 0.00.
		Assert.Contains("orders: red 1 @-0.90, blue 1 @1.05 |", Start("goal red 1", "goal blue 1").Show());
		Scene scene = Start("goal red 1", "goal blue 1", "goal tile 1");
		Assert.Contains("orders: blue 1 @-0.90, tile 1 @1.05 |", Run(scene, "piece red", "move", "end", "wait 1.5"));
		Assert.Contains("orders: tile 1 @0.00 |", Run(scene, "piece blue", "move", "end", "wait 1.5"));
	}

	[Fact]
	public void UpcomingBoardSlidesOutOnceThreeGoalsAreLeft()
	{
		Scene scene = Start("goal red 1", "goal blue 1", "goal green 1", "goal tile 1", "goal cookie 1");
		Assert.Contains("board shown", Run(scene, "piece red", "move", "end", "wait 1.5"));
		// Half a second after the last upcoming goal moves in, the board is still shown; a second
		// later it is expected hidden.
		Assert.Contains("board shown", Run(scene, "piece blue", "move", "end", "wait 0.5"));
		Assert.Contains("board hidden", Run(scene, "wait 1"));
	}

	[Fact]
	public void AllGoalsDoneInATimedLevelWinsWithTheWholeSecondsLeft()
	{
		Scene scene = Start("time 30", "goal red 1");
		Assert.EndsWith("game over", Run(scene, "wait 0.5", "piece red", "move", "end"));
		Assert.Equal(1, Logged("Level won: score 29,"));
	}

	[Fact]
	public void ItemPassesToTheNextMatchingOrderOnceAnOrderIsAtZero()
	{
		Scene scene = Start("goal red 1", "goal red 2");
		// The first red order takes the first piece and drops to 0, so the second piece goes to
		// the next red order.
		Assert.StartsWith("collected, target -0.90 4.20\n", scene.Run("piece red"));
		Assert.StartsWith("collected, target 1.05 4.20\n", scene.Run("piece red"));
		Assert.Contains("orders: red 0 @-0.90, red 1 @1.05 |", scene.Show());
	}

	[Fact]
	public void TimeOutDuringAMoveLosesWhenTheMoveEnds()
	{
		Scene scene = Start("time 1", "goal red 1");
		// The time runs out during a move, but the loss is expected only when the move sequence
		// ends.
		Assert.EndsWith("playing", Run(scene, "move", "wait 2"));
		Assert.EndsWith("game over", Run(scene, "end"));
		Assert.Equal(1, Logged("Level lost, restart offered"));
	}

	[Fact]
	public void LastGoalOnTheLastMoveWins()
	{
		Scene scene = Start("moves 1", "goal red 1");
		// The last goal done on the last move wins, with no loss logged.
		Run(scene, "move", "piece red", "end");
		Assert.Equal(1, Logged("Level won: score 0"));
		Assert.Equal(0, Logged("Level lost"));
	}

	[Fact]
	public void WinOrLossHappensOnce()
	{
		Scene scene = Start("moves 1", "goal red 1");
		// Extra ends, a collection and direct LevelLost and LevelWon calls all come after the
		// first result, and only one "Level" line is expected.
		Run(scene, "move", "end", "end", "piece red", "end");
		scene.panel.LevelLost();
		scene.panel.LevelWon();
		Assert.Equal(1, Logged("Level"));
	}

	[Fact]
	public void ExtraTimeDisplayWaitsForTheLabelThenHighlights()
	{
		Scene scene = Start("time 30", "goal red 1");
		TMPro.TextMeshPro label = scene.panel.movesLeft;
		// After 1.7 seconds of 30 the label still shows 0:28 while the +5 is on its way; 0.2
		// seconds later it shows 0:33, larger and yellow.
		Assert.StartsWith("label 0:28 (0.4)", Run(scene, "wait 0.5", "explode", "wait 1.2"));
		Assert.StartsWith("label 0:33 (0.44)", Run(scene, "wait 0.2"));
		Assert.Equal((Color)new Color32(255, 230, 20, 255), label.color);
		// 0.3 seconds later the scale is back to 0.4 and the colour back to white.
		Assert.StartsWith("label 0:32 (0.4)", Run(scene, "wait 0.3"));
		Assert.Equal((Color)new Color32(255, 255, 255, 255), label.color);
	}

	[Fact]
	public void IconBouncesOnlyFromDefault()
	{
		Scene scene = Start("goal red 2");
		Animator icon = scene.panel.GetOrders()[0].icon.GetComponent<Animator>();
		// An icon in any state other than the default is expected to stay there rather than
		// bounce.
		icon.SetTrigger("Other");
		scene.Run("piece red");
		Assert.True(InState(icon, "Other"));
	}

	[Fact]
	public void LabelScaleFollowsItsLength()
	{
		Scene scene = Start("moves 100", "goal red 1");
		// Three characters are expected at scale 0.5 and two at 0.7; a level with no limit shows
		// "-".
		Assert.StartsWith("label 100 (0.5)", scene.Show());
		Assert.StartsWith("label 99 (0.7)", Run(scene, "move"));
		Assert.StartsWith("label - (0.7)", Start("goal red 1").Show());
	}
}
