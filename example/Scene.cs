/*
 * Turns typed commands into level setup, frames and board calls on one rebuilt scene, and reports
 * the panel as one line of text. Commands typed before start only fill the LevelData: move or time
 * limits, star thresholds and goals in the order typed. Start destroys the previous scene root,
 * wires a new one while it is inactive, switches it on, plays one frame and enables input. Later
 * commands call the panel or the extra-time piece directly, or advance time, and most of them
 * answer with Show. Collection commands also report where the item was sent.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The start: does Unity's part for the panel scripts. It builds the scene as the Unity scene and
/// prefabs would hold it, plays frames, and makes the board's calls from typed commands.
/// </summary>
public class Scene
{
	/// <summary>
	/// Returned for an unknown first word only; known words read their arguments by index and do
	/// not check how many were given.
	/// </summary>
	private const string Usage = "commands: moves N | time SECONDS | stars ONE TWO THREE | goal KIND COUNT | start | " +
		"piece KIND | tile | toast | bottle | slice | move | end | wait SECONDS | pause | resume | input on | input off | " +
		"score N | addmoves N | addtime SECONDS | bonus | explode | cookie";

	// Goal kinds past a plain colour, in the order of GoalType after Piece.
	private static readonly string[] goalKinds = { "cookie", "tile", "toast", "bottle", "slice" };
	// The last scene built; a new one takes its place.
	private static GameObject lastRoot;

	/// <summary>
	/// Filled by the setup commands and handed to the controller on each start; it is never
	/// cleared, so goals typed after one start are added to the next start.
	/// </summary>
	public LevelData level = new LevelData();
	/// <summary>
	/// Set only by Build, so every command that reaches the panel needs a start first.
	/// </summary>
	public GameTopPanel panel;
	public ExtraTimePiece extraTimePiece;
	public GameController controller;

	// Runs one command; returns what to print, or null.
	public string Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return null;
		}
		switch (words[0])
		{
			// Setup commands change only the LevelData and print nothing; they take effect at the
			// next start.
			case "moves":
				level.doesHaveMoveLimit = true;
				level.movesLeft = int.Parse(words[1]);
				return null;
			case "time":
				level.doesHaveTimeLimit = true;
				level.timeLeft = float.Parse(words[1]);
				return null;
			case "stars":
				level.scoreForOneStar = int.Parse(words[1]);
				level.scoreForTwoStars = int.Parse(words[2]);
				level.scoreForThreeStars = int.Parse(words[3]);
				return null;
			case "goal":
				CollectionGoal goal = new CollectionGoal();
				// A word that is not in goalKinds gives IndexOf -1 and so GoalType 0, a plain
				// Piece goal: "goal red 3" makes a Piece goal, while "goal tile 4" finds index 1
				// and casts 2, which is GoalType.Tile.
				goal.goalType = (GoalType)(Array.IndexOf(goalKinds, words[1]) + 1);
				// The typed word is the kind that CollectionGoal.AcceptsPiece compares and that
				// UpcomingOrder.LoadType loads as the icon sprite, which is why Show prints it
				// back as the order's name.
				goal.descriptor = new PieceDescriptor(words[1]);
				goal.itemsToCollect = int.Parse(words[2]);
				// The goal's place in the list, 0 for the first goal typed.
				goal.orderID = level.goals.Count;
				level.goals.Add(goal);
				return null;
			case "start":
				Build();
				// Advances by one frame's time, so the newly active scene gets one frame before
				// the first report.
				Engine.Play(Engine.frameTime);
				// As the board does once the level is laid out.
				panel.SetInputEnabled(true);
				return Show() + "\npanel height " + panel.GetTopPanelHeight().ToString("0.00");
			case "piece":
			case "tile":
			case "toast":
			case "bottle":
			case "slice":
				// The collection answer comes first and the panel line follows on a new line; the
				// tests read the first part with StartsWith.
				return Collect(words) + "\n" + Show();
			case "move":
				// A move is started and counted in one command, while "end" completes the sequence
				// on its own, so items can be collected or time can pass in between.
				panel.MovementStarted();
				panel.MoveUsed();
				break;
			case "end":
				panel.MoveSequenceCompleted();
				break;
			case "wait":
				Engine.Play(float.Parse(words[1]));
				break;
			case "pause":
				panel.Pause();
				break;
			case "resume":
				panel.Resume();
				break;
			case "input":
				// Any second word other than "on" disables input.
				panel.SetInputEnabled(words[1] == "on");
				break;
			case "score":
				panel.ChangeScore(int.Parse(words[1]));
				break;
			case "addmoves":
				panel.AddExtraMoves(int.Parse(words[1]));
				break;
			case "addtime":
				panel.AddExtraTime(float.Parse(words[1]));
				break;
			case "bonus":
				panel.SuperItemIsBeingCreatedFromBonusMove();
				break;
			case "explode":
				// The scene's single ExtraTimePiece is the only piece this command reaches.
				extraTimePiece.HandleSingleNeighboringExplosion();
				break;
			case "cookie":
				// The bool prints as True or False.
				return "ShouldAddCookie " + panel.ShouldAddCookie();
			default:
				return Usage;
		}
		// Every command that breaks out of the switch reports the panel line.
		return Show();
	}

	// The board collects an item; it reaches its order at once.
	private string Collect(string[] words)
	{
		// Needs a scene built by start, because the item is made a child of that root.
		GameObject item = Child(words[0], lastRoot);
		GameItem gameItem = null;
		CollectionResponse response;
		if (words[0] == "piece")
		{
			Piece piece = item.AddComponent<Piece>();
			piece.LoadPiece(new PieceDescriptor(words[1]));
			gameItem = piece;
			response = panel.NoteCollectedPiece(piece, CollectionType.Match);
		}
		else if (words[0] == "tile")
		{
			gameItem = item.AddComponent<Tile>();
			response = panel.NoteClearedTile(gameItem);
		}
		else if (words[0] == "toast")
		{
			// A toast is passed as a bare GameObject, so gameItem stays null and the callback
			// below receives null for toasts.
			response = panel.NoteCollectedToast(item);
		}
		else if (words[0] == "bottle")
		{
			gameItem = item.AddComponent<Bottle>();
			response = panel.NoteCollectedBottle((Bottle)gameItem);
		}
		else
		{
			gameItem = item.AddComponent<PizzaSlice>();
			response = panel.NoteCollectedPizzaSlice((PizzaSlice)gameItem);
		}
		// The item is removed whether or not an order took it; the callback below still receives
		// the same reference.
		UnityEngine.Object.Destroy(item);
		if (!response.collected)
		{
			return "not collected";
		}
		// Runs with no frame in between, so whatever the order does on arrival already shows in
		// the panel line printed with this answer.
		response.CollectedCallback(gameItem);
		// A bottle's target is its order's icon, so the third order at (1.5, 4.2) plus the icon's
		// 0.1 gives "1.50 4.30".
		return "collected, target " + Format(response.collectionTarget.x) + " " + Format(response.collectionTarget.y);
	}

	// One line: the label and its scale, the active orders (kind, count, x), the upcoming orders, the
	// upcoming board, the star bar and whether the game is over.
	public string Show()
	{
		// GetOrders can hold null for empty slots; each order that is shown gives its sprite name,
		// its count label and its world x.
		string orders = string.Join(", ", panel.GetOrders().Where(o => o != null)
			.Select(o => o.icon.sprite.name + " " + o.label.text + " @" + Format(o.transform.position.x)));
		// Upcoming orders are found by type across the scene. CustomerOrder derives from
		// UpcomingOrder, so the active orders are filtered out, and the rest are listed from top
		// to bottom by descending y.
		string upcoming = string.Join(", ", UnityEngine.Object.FindObjectsOfType<UpcomingOrder>().Where(o => !(o is CustomerOrder))
			.OrderBy(o => -o.transform.position.y).Select(o => o.icon.sprite.name));
		StarBar starBar = panel.starBar;
		// The label's x scale is printed with up to two decimals, such as 0.7 or 0.44, so the
		// tests can follow the scale as the label changes.
		return "label " + panel.movesLeft.text + " (" + panel.movesLeft.transform.localScale.x.ToString("0.##") + ")" +
			" | orders: " + orders + " | upcoming: " + upcoming +
			" | board " + (panel.upcomingOrdersBoard.activeSelf ? "shown" : "hidden") +
			" | bar " + Format(starBar.fill.transform.localScale.x) + ", " + starBar.stars.Count(s => s.activeSelf) + " stars" +
			(controller.gameover ? " | game over" : " | playing");
	}

	/// <summary>
	/// Always two decimals: -1.5 prints as -1.50.
	/// </summary>
	private static string Format(float value)
	{
		return value.ToString("0.00");
	}

	// The scene is wired while inactive, then switched on, so every Awake sees it whole.
	private void Build()
	{
		// lastRoot is static, so only one scene root lives at a time, even across Scene instances;
		// the tests start several scenes in one test.
		if (lastRoot != null)
		{
			UnityEngine.Object.Destroy(lastRoot);
		}
		GameObject root = lastRoot = new GameObject("Scene");
		root.SetActive(false);

		// Orthographic size 5 and aspect 0.5625 give Functions.GetWorldSize a world 10 high and 10
		// × 0.5625 = 5.625 wide.
		Camera camera = Add<Camera>("Main Camera", root, 0, 0);
		camera.orthographicSize = 5;
		camera.aspect = 0.5625f;

		controller = Add<GameController>("GameController", root, 0, 0);
		controller.levelData = level;
		// One LevelStats sits on the controller's object and is also handed to the panel below, so
		// both count into it.
		controller.levelStats = controller.gameObject.AddComponent<LevelStats>();

		GameResources resources = Add<GameResources>("GameResources", root, 0, 0);
		// Each background sprite is as wide as the 5.625 world.
		resources.topBackground = NewSprite("topBackground", 5.625f, 2);
		resources.topCaravan = NewSprite("topCaravan", 5.625f, 1);
		resources.topCaravanCounter = NewSprite("topCaravanCounter", 5.625f, 1.6f);
		// Prefabs are assets, not in the scene: their holder stays inactive.
		GameObject prefabs = Child("Prefabs", root);
		prefabs.SetActive(false);
		ExtraTimeAnimation timeAnimation = Add<ExtraTimeAnimation>("TimeAnimation", prefabs, 0, 0);
		// Copies of this prefab can show text, such as the "+5" the extra-time test reads.
		timeAnimation.gameObject.AddComponent<TextMeshPro>();
		resources.timeAnimationPrefab = timeAnimation.gameObject;

		UIController ui = Add<UIController>("UIController", root, 0, 0);
		// PlaySound looks up the AudioSource on its own object, so one is added beside the
		// AudioManager.
		ui.gameObject.AddComponent<AudioSource>();
		ui.audioManager = ui.gameObject.AddComponent<AudioManager>();
		ui.audioManager.cupcakeBake = new AudioClip { name = "cupcakeBake" };

		// The panel sits at world (0, 4), and its children are placed in local coordinates, so the
		// first order ends up at (-1.5, 4.2).
		panel = Add<GameTopPanel>("TopPanel", root, 0, 4);
		// Functions.SetTouchInputEnabled needs a TouchInputValve on the object it is given.
		panel.gameObject.AddComponent<TouchInputValve>();
		panel.levelStats = controller.levelStats;
		controller.currentPanel = panel;
		panel.topBackgroundRenderer = Add<SpriteRenderer>("TopBackground", panel.gameObject, 0, 0);
		panel.caravanTopRenderer = Add<SpriteRenderer>("CaravanTop", panel.gameObject, 0, 0.3f);
		panel.caravanCounterRenderer = Add<SpriteRenderer>("CaravanCounter", panel.gameObject, 0, -0.8f);
		panel.orderPlaceholders = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Three slots 1.5 apart at local x -1.5, 0 and 1.5, which are the world x values
			// -1.50, 0.00 and 1.50 the tests expect for three orders.
			CustomerOrder order = Add<CustomerOrder>("Order", panel.gameObject, -1.5f + 1.5f * i, 0.2f);
			order.gameObject.AddComponent<Animator>();
			order.label = Add<TextMeshPro>("Count", order.gameObject, 0.3f, -0.3f);
			order.icon = Add<SpriteRenderer>("Icon", order.gameObject, 0, 0.1f);
			order.icon.gameObject.AddComponent<Animator>();
			// The icon gets its own Animator, and CustomerOrder.HandlePieceCollected forwards each
			// item to this SingleCollectionGoal on the icon.
			order.collectionGoal = order.icon.gameObject.AddComponent<SingleCollectionGoal>();
			panel.orderPlaceholders[i] = order.gameObject;
		}
		SpriteRenderer board = Add<SpriteRenderer>("UpcomingOrdersBoard", panel.gameObject, 2, -1.5f);
		board.sprite = NewSprite("upcomingOrdersBoard", 1, 2);
		panel.upcomingOrdersBoard = board.gameObject;
		panel.nextPlaceholders = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Slots 0.6 apart at local y 0.6, 0 and -0.6, so the first is highest and comes first
			// in Show's list.
			UpcomingOrder next = Add<UpcomingOrder>("NextOrder", board.gameObject, 0, 0.6f - 0.6f * i);
			next.icon = Add<SpriteRenderer>("Icon", next.gameObject, 0, 0);
			panel.nextPlaceholders[i] = next.gameObject;
		}
		// With the panel at x 0, the counter's world x is -2.2, the MoveDisplayPosition the tests
		// expect.
		panel.moveCounterScript = Add<MoveCounter>("MoveCounter", panel.gameObject, -2.2f, 0.2f);
		// MoveCounter.Awake looks this Animator up, and it is already there because Awake waits
		// until the root is switched on.
		panel.moveCounterScript.gameObject.AddComponent<Animator>();
		panel.moveCounter = panel.moveCounterScript.gameObject;
		panel.movesLeft = Add<TextMeshPro>("MovesLeft", panel.moveCounter, 0, 0);
		panel.starBar = Add<StarBar>("StarBar", panel.gameObject, 0, -0.5f);
		panel.starBar.fill = Child("Fill", panel.starBar.gameObject);
		// The bar starts empty, which Show reports as "bar 0.00".
		panel.starBar.fill.transform.localScale = new Vector3(0, 1, 1);
		panel.starBar.stars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			panel.starBar.stars[i] = Child("Star", panel.starBar.gameObject);
			// StarBar.SetPercentage later shows the first numStars of these three stars.
			panel.starBar.stars[i].SetActive(false);
		}

		extraTimePiece = Add<ExtraTimePiece>("ExtraTimePiece", root, 1, -2);
		GameObject pieceObject = extraTimePiece.gameObject;
		pieceObject.AddComponent<Animator>();
		extraTimePiece.background = Child("Background", pieceObject);
		extraTimePiece.shadow = Child("Shadow", pieceObject);
		extraTimePiece.dustParticle = Child("DustParticle", pieceObject);
		extraTimePiece.starParticle = Child("StarParticle", pieceObject);
		extraTimePiece.glowAnimator = Add<Animator>("Glow", pieceObject, 0, 0);
		extraTimePiece.timerSprite = Add<SpriteRenderer>("Timer", pieceObject, 0, 0).gameObject;

		// Switching the root on runs Awake under it, apart from the inactive Prefabs holder, and
		// points the shared fields of GameController, GameResources and UIController at this
		// scene.
		root.SetActive(true);
	}

	private static GameObject Child(string name, GameObject parent)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = parent.transform;
		return gameObject;
	}

	// A child at a local position with one component.
	private static T Add<T>(string name, GameObject parent, float x, float y) where T : Component, new()
	{
		GameObject gameObject = Child(name, parent);
		gameObject.transform.localPosition = new Vector3(x, y, 0);
		return gameObject.AddComponent<T>();
	}

	private static Sprite NewSprite(string name, float width, float height)
	{
		return new Sprite { name = name, size = new Vector3(width, height, 0) };
	}
}
