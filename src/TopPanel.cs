/*
 * Base behaviour for the in-game top panel. It holds the move or time limit, the star bar score
 * and the shared order fields, and it calls GameController when a level is won or lost. Awake
 * copies limits from GameController.shared.levelData and then calls the subclass Init; Update
 * counts a time limit down while the timer runs. The board reports progress through
 * MovementStarted, MoveUsed and MoveSequenceCompleted. Goal subclasses override the Note...
 * methods and HandleGoalCompletions; here, the Note... defaults never mark an item collected.
 */
using TMPro;
using System;
using System.Linq;
using ArabicSupport;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Baklava;

public abstract class TopPanel : MonoBehaviour
{
	public GameObject moveCounter;
	public TextMeshPro movesLeft;
	public StarBar starBar;
	public MoveCounter moveCounterScript;
    
    public GameObject[] orderPlaceholders;
    public GameObject[] nextPlaceholders;
    public GameObject upcomingOrdersBoard;

	public SpriteRenderer topBackgroundRenderer;
	public SpriteRenderer caravanTopRenderer;
	public SpriteRenderer caravanCounterRenderer;

    public LevelStats levelStats;

    protected LevelData levelData;
    
    //whether or not this level has a time limit instead of a move limit
    //primarily a flag for HandleUpdateDisplay
    private bool doesHaveTimeLimit;
    /// <summary>
    /// The default is overwritten from levelData in Awake.
    /// </summary>
    private bool doesHaveMoveLimit = true;
    private int numMovesLeft;

    /// <summary>
    /// Seconds left in a timed level. Update and SuperItemIsBeingCreatedFromBonusMove clamp it at
    /// 0.
    /// </summary>
    private float actualTimeLeft;
    //How much time left to display (may not be the same as the time the level actually ends)
    //Used for animation purposes
    private float displayedTimeDifference;
    
    /// <summary>
    /// Starts paused; UpdateTimerStatus clears it only while input is enabled and the game is not
    /// paused.
    /// </summary>
    protected bool timerPaused = true;
    /// <summary>
    /// Set between MovementStarted and MoveSequenceCompleted. While it is set, running out of time
    /// in Update does not end the level.
    /// </summary>
    private bool movementInProgress;
    private bool gamePaused;

    //we simply manipulate the clones of CollectionGoals
    protected List<BaklavaGoal> goals;
    
    protected CustomerOrder[] orders;
    protected UpcomingOrder[] nextOrders;
    
    private TouchInputValve touchInputValve;
    private bool didWin;
    private bool inputEnabled = true;
    
    protected GameController gameController;
    
    //Score of a full star bar; three stars are reached at 90% of it
    private float fullPercentage;

    /// <summary>
    /// Half the world height, minus the counter sprite's y position, minus 20% of the counter
    /// sprite's height.
    /// </summary>
    public float GetTopPanelHeight()
    {
		
        return 0.5f * Baklava.Functions.GetWorldSize().y - caravanCounterRenderer.transform.position.y - caravanCounterRenderer.bounds.size.y * .20f;
    }

    public CustomerOrder[] GetOrders() {
        return orders;
    }

    /// <summary>
    /// Score is stored on the controller's levelStats, and the bar fill is score divided by
    /// fullPercentage.
    /// </summary>
    public void ChangeScore(int deltaScore)
    {
        gameController.levelStats.score += deltaScore;
        starBar.SetPercentage(gameController.levelStats.score / fullPercentage, gameController.levelStats.TentativeNumStars(), true);
    }
    
    public void SetInputEnabled(bool isEnabled)
    {
        inputEnabled = isEnabled;
		Functions.SetTouchInputEnabled(gameObject, isEnabled);
        OnInputEnabledChanged();
        UpdateTimerStatus();
    }

    /// <summary>
    /// The timer runs only while the game is unpaused and input is enabled; either condition alone
    /// pauses it.
    /// </summary>
    private void UpdateTimerStatus()
    {
        if (!gamePaused && inputEnabled)
        {
            timerPaused = false;
        }
        else
        {
            
            timerPaused = true;
        }
    }
    
    public void Pause()
    {
        gamePaused = true;
        UpdateTimerStatus();
    }

    public void Resume()
    {
        gamePaused = false;
        UpdateTimerStatus();
    }
    
    /// <summary>
    /// Order matters here. levelData and the limits must be set before UpdateMovesLeftLabel reads
    /// them, and Init runs last so subclasses can read levelData.goals.
    /// </summary>
    public void Awake()
    {
		levelData = GameController.shared.levelData;
        
        doesHaveMoveLimit = levelData.doesHaveMoveLimit;

        numMovesLeft = levelData.movesLeft;

        doesHaveTimeLimit = levelData.doesHaveTimeLimit;
        actualTimeLeft = levelData.timeLeft;

        UpdateMovesLeftLabel();
        
        gameController = GameController.shared;
        // For example, a scoreForThreeStars of 9000 gives 10000, so a score of 4500 fills half the
        // bar.
        fullPercentage = levelData.scoreForThreeStars / 0.9f;
        
        topBackgroundRenderer.sprite = GameResources.shared.topBackground;

		caravanTopRenderer.sprite = GameResources.shared.topCaravan;
		caravanCounterRenderer.sprite = GameResources.shared.topCaravanCounter;

		Init();
    }
    
    private void Update()
    {
        if (doesHaveTimeLimit && actualTimeLeft > 0 && timerPaused == false)
        {
            if (GameController.shared.gameover)
            {
                return;
            }
            // The label is refreshed only when the shown whole second changes; going from 12.3 to
            // 11.9 changes the shown value from 12 to 11.
            int originalTime = (int)(actualTimeLeft + displayedTimeDifference);
            actualTimeLeft -= Time.deltaTime;
            int newTime = (int)(actualTimeLeft + displayedTimeDifference);
            if (actualTimeLeft <= 0)
            {
                newTime = 0;
                actualTimeLeft = 0;
                // If the board is mid-move, the loss is left to MoveSequenceCompleted, which
                // checks actualTimeLeft again.
                if (this.movementInProgress == false)
                {
                    LevelLost();
                }
            }
            if (originalTime != newTime)
            {
                UpdateMovesLeftLabel();
            }
        }
    }

    /// <summary>
    /// Places the board's centre half its width inside x = worldWidth / 2, keeping its y and z.
    /// </summary>
    void Start()
    {
		if (upcomingOrdersBoard != null)
		{
			Vector3 position = upcomingOrdersBoard.transform.position;
			position.x = Functions.GetWorldSize().x / 2.0f - upcomingOrdersBoard.GetComponent<SpriteRenderer>().bounds.size.x / 2.0f;
			upcomingOrdersBoard.transform.position = position;
		}
    }

    ////////////////////////////////////////////////////////
    //                    Interface
    ///////////////////////////////////////////////////////////
    
	protected virtual void Init()
	{
    }
	
	public virtual Vector3 GetGlobalPositionForOrder(int orderIndex)
    {
        return Vector3.zero;
    }
    
    //Gets called whenever the input state changes
    public virtual void OnInputEnabledChanged()
    {
        //Nothing here, but child classes can implement this method to get notified
    }
    
    public virtual void OnItemWillStartMovingTowardGoal(GameItem item)
    {
        
    }
    
    public virtual void OnItemDidEndMovingTowardGoal(GameItem item)
    {
        
    }
    
    public virtual void LevelDataUpdated()
    {
        
    }
    
    public virtual bool ShouldAddCookie()
    {
        return false;
    }
    
    public virtual CollectionResponse NoteClearedTile(GameItem aTile) {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        levelStats.RecordTileCollected((Tile)aTile);
        return(response);
    }
    
    public virtual CollectionResponse NoteCollectedPiece(GameItem aPiece, CollectionType collectionType) {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        levelStats.RecordPieceCollected((Piece)aPiece);
        return(response);
    }
    
    public virtual CollectionResponse NoteCollectedToast(GameObject toast) {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        return(response);
    }

    public virtual CollectionResponse NoteCollectedBottle(Bottle bottle)
    {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        return (response);
    }

    public virtual CollectionResponse NoteCollectedPizzaSlice(PizzaSlice aSlice)
    {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        levelStats.RecordPizzaSliceCollected(aSlice);
        return (response);
    }

    public virtual List<BaklavaGoal> GetGoalsWithType(GoalType goalType)
    {
        return null;
    }

    protected virtual void HandleGoalCompletions() {
    }
    
    //The number of goals that are currently active
    private int NumActiveGoals()
    {
        return (Mathf.Min(3, goals.Count));
    }
    
    /// <summary>
    /// Returns 0 before Init has created the goal list.
    /// </summary>
    public int NumGoalsLeft()
    {
		if (goals == null)
		{
            return(0);
        }
        return(goals.Count);
    }
    
    //Ideally, this and MoveSequenceCompleted would be tied somehow into making sure
    //that they're just tied into whether or not the board is finished making its moves.
    //I'm already sure it's more complicated than that, but something along those lines.
    public void MovementStarted()
    {
        movementInProgress = true;
    }

    /// <summary>
    /// A time-limited level only refreshes the label here. The last-five-moves animation plays on
    /// each move once 5 or fewer remain.
    /// </summary>
    public void MoveUsed()
    {
        if (doesHaveMoveLimit)
        {
            numMovesLeft--;
        }
        UpdateMovesLeftLabel();
        if (doesHaveMoveLimit && numMovesLeft <= 5)
        {
            moveCounterScript.PlayLastFiveMovesAnimation();
        }
    }

    //This is called when the board has gone through all the motions of one move by the player
    //and also any extra chocolate moves
    public void MoveSequenceCompleted()
    {
        // Goals are resolved before the loss checks. Those checks run only if gameover is not
        // already set, and with a move limit only exactly zero moves counts as a loss.
        HandleGoalCompletions();
        if (!GameController.shared.gameover)
        {
            if (doesHaveMoveLimit)
            {
                if (numMovesLeft == 0)
                {
                    LevelLost();
                }
            }
            else if (doesHaveTimeLimit)
            {
                if (actualTimeLeft <= 0)
                {
                    LevelLost();
                }
            }
        }
        // Clearing this allows a later timer expiry in Update to end the level.
        movementInProgress = false;
    }

    /// <summary>
    /// Timed levels show m:ss of actualTimeLeft plus displayedTimeDifference; for example, 75.8 s
    /// truncates to 75 and shows "1:15". Levels with neither limit show "-". Longer text is drawn
    /// smaller: 4 or more characters at 0.4, 3 at 0.5, otherwise 0.7.
    /// </summary>
    private void UpdateMovesLeftLabel()
    {
        if (doesHaveMoveLimit)
        {
            movesLeft.text = "" + numMovesLeft;
        }
        else if (doesHaveTimeLimit)
        {
            int actualDisplayedTime = (int)(actualTimeLeft + displayedTimeDifference);
            if (actualTimeLeft <= 0)
            {
                actualDisplayedTime = 0;
            }

            int minutes = actualDisplayedTime / 60;
            int seconds = actualDisplayedTime % 60;
            string strMinutes = minutes > 0 ? minutes.ToString() : "0";
            movesLeft.text = strMinutes + ":" + seconds.ToString("00");
        }
        else
        {
            movesLeft.text = "-";
        }

        if (movesLeft.text.Length >= 4)
        {
            movesLeft.transform.localScale = new Vector3(.4f, .4f, 1);
        }
        else if (movesLeft.text.Length >= 3)
        {
            movesLeft.transform.localScale = new Vector3(.5f, .5f, 1);
        }
        else
        {
            movesLeft.transform.localScale = new Vector3( .7f, .7f, 1 );
        }
    }
    
    /// <summary>
    /// A bonus super item costs one move, or 6 seconds clamped at 0 in a timed level.
    /// </summary>
    public void SuperItemIsBeingCreatedFromBonusMove()
    {
        if (doesHaveMoveLimit)
        {
            numMovesLeft--;
        }
        else if (doesHaveTimeLimit)
        {
            actualTimeLeft -= 6;
            if (actualTimeLeft < 0)
            {
                actualTimeLeft = 0.0f;
            }
        }
        UpdateMovesLeftLabel();
        LevelDataUpdated();
    }
    
    public Vector3 MoveDisplayPosition()
    {
        return(moveCounter.transform.position);
    }
    
    public Vector3 BonusSuperItemStartPosition()
    {
		return moveCounter.transform.position;
    }
    
    /// <summary>
    /// Adds to numMovesLeft whatever kind of limit the level has.
    /// </summary>
    public void AddExtraMoves(int movesToAdd)
    {
        numMovesLeft += movesToAdd;
        UpdateMovesLeftLabel();
        LevelDataUpdated();
    }
    
    
    public void AddExtraTime(float timeToAdd)
    {
        actualTimeLeft += timeToAdd;
        // The result is never below timeToAdd. For example, −1 s plus 10 gives 9, which is raised
        // to 10.
        if (actualTimeLeft < timeToAdd)
        {
            actualTimeLeft = timeToAdd;
        }
        UpdateMovesLeftLabel();
        LevelDataUpdated();
    }
    
    public void AddExtraTimeWithAnimation(float timeToAdd, float delay)
    {
        actualTimeLeft += timeToAdd;
        if (delay > 0)
        {
            // The real time rises at once, but the shown value is held back by the same amount
            // until the coroutine adds it back after the delay. No display offset is applied when
            // delay is 0.
            displayedTimeDifference -= timeToAdd;
            StartCoroutine(DecreaseDisplayedTimeDifference(timeToAdd, delay));
        }
    }
    
    /// <summary>
    /// After the delay the label catches up, then pulses at 1.1× scale in yellow for 0.25 s before
    /// returning to its previous scale and white.
    /// </summary>
    private IEnumerator DecreaseDisplayedTimeDifference(float amount, float delay)
    {
        yield return(new WaitForSeconds(delay));
        
        displayedTimeDifference += amount;
        UpdateMovesLeftLabel();
        float localScale = movesLeft.transform.localScale.x;
        movesLeft.transform.localScale = new Vector3(localScale * 1.1f, localScale * 1.1f, 1.0f);
        movesLeft.color = new Color32(255, 230, 20, 255);
        yield return new WaitForSeconds(0.25f);

        movesLeft.transform.localScale = new Vector3(localScale, localScale, 1.0f);
        movesLeft.color = new Color32(255, 255, 255, 255);
    }

    public void LevelWon()
    {
        GameController gc = GameController.shared;
        if (!gc.gameover)
        {
            this.didWin = true;
            // The value passed on is the moves left, or in a timed level the whole seconds left.
            int score = numMovesLeft;
            if (doesHaveTimeLimit)
            {
                score = (int)actualTimeLeft;
            }
            gc.LevelWon(score);
        }
    }

    /// <summary>
    /// Does nothing once gameover is set; otherwise it always asks for the restart button.
    /// </summary>
    public void LevelLost()
    {
        GameController gc = GameController.shared;
        if (!gc.gameover)
        {
            bool hasRestartButton = true;
            GameController.shared.LevelLost(hasRestartButton);
        }
    }
}
