/*
 * Drives the order display in the top panel for levels whose goals form a queue. The first three
 * goals appear as CustomerOrder objects in the order placeholders, and the next three or fewer
 * appear as UpcomingOrder objects on a side board. The Note... methods send each cleared or
 * collected item to the first active goal that still wants it. They return where the item should
 * fly and which order to notify. After a move sequence, HandleGoalCompletions drops finished
 * goals, moves the remaining orders forward, refills empty slots from the queue, and calls
 * LevelWon once no goals remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Baklava;
using ArabicSupport;
using TMPro;
using Holoville.HOTween;

/// <summary>
/// The goals list is slot-aligned: goals[0..2] back orders[0..2], and goals[3..5] back
/// nextOrders[0..2]. Every method here relies on that mapping holding until HandleGoalCompletions
/// removes finished goals at its very end.
/// </summary>
public class GameTopPanel : TopPanel
{
	/// <summary>
	/// Called from TopPanel.Awake after levelData is set. It builds the working goal list, hides
	/// every placeholder, and creates one order object per visible goal.
	/// </summary>
	protected override void Init() {
        //First we make copies of the goals
        goals = new List<BaklavaGoal>(levelData.goals);
        for (int i = 0; i < goals.Count; i++)
        {
            goals[i] = goals[i].Clone();
        }
        orders = new CustomerOrder[3];
        nextOrders = new UpcomingOrder[3];

        //Deactivate all the order placeholders
        foreach (GameObject placeholder in orderPlaceholders)
        {
            placeholder.SetActive(false);
        }
        //Deactivate all the next placeholders
        foreach (GameObject placeholder in nextPlaceholders)
        {
            placeholder.SetActive(false);
        }
        
        int numGoals = goals.Count;
        
        // With two goals only orders[0] and orders[1] are created, and orders[2] stays null. Later
        // loops are bounded by the same Mathf.Min(…, 3) so they never read that slot.
        int numActiveOrders = Mathf.Min(numGoals, 3);
        for (int i = 0; i < numActiveOrders; i++)
        {
            // Every order is cloned from the first placeholder as a template. PrepareOrder then
            // gives it slot i's parent, local position and scale.
            orders[i] = ((GameObject)Instantiate(orderPlaceholders[0])).GetComponent<CustomerOrder>();
            PrepareOrder(orders[i], orderPlaceholders[i], goals[i]);
        }
        //The special cases if we have less than three orders
        if (numActiveOrders < 3)
        {
            // With one or two goals the orders are recentred using SpecialPositionForOrder instead
            // of keeping their left-aligned placeholder spots.
            if (numActiveOrders == 2)
            {
                orders[0].transform.position = SpecialPositionForOrder(2, 0);
                orders[1].transform.position = SpecialPositionForOrder(2, 1);
            }
            else
            {
                orders[0].transform.position = SpecialPositionForOrder(1, 0);
            }
        }
        
        // For fewer than four goals this is zero or negative, so the loop does not run. For
        // example, 5 goals give 2 upcoming orders, built from goals[3] and goals[4].
        int numNextOrders = Mathf.Min(numGoals - 3, 3);
        for (int i = 0; i < numNextOrders; i++)
        {
            nextOrders[i] = ((GameObject)Instantiate(nextPlaceholders[0])).GetComponent<UpcomingOrder>();
            // Goals in the upcoming range must be CollectionGoal instances, otherwise this cast
            // throws.
            PrepareOrder(nextOrders[i], nextPlaceholders[i], (CollectionGoal)goals[i + 3]);
        }

        // The side board is shown only when a fourth goal exists.
        if (numNextOrders <= 0)
        {
            upcomingOrdersBoard.SetActive(false);
        }
        else
        {
            upcomingOrdersBoard.SetActive(true);
        }
    }

    /// <summary>
    /// Only the three active goals are asked; a goal still waiting on the board cannot request a
    /// cookie until it moves up.
    /// </summary>
    public override bool ShouldAddCookie()
    {
        int numActive = Mathf.Min(goals.Count, 3);
        for (int i = 0; i < numActive; i++)
        {
            if (goals[i].ShouldAddCookie())
            {
                return (true);
            }
        }
        return (false);
    }

    /// <summary>
    /// Offers the tile to the active goals in slot order. The first goal with items left that
    /// accepts it claims it, so one tile counts toward at most one goal. The response gets that
    /// order's position and subscribes the order's HandlePieceCollected to CollectedCallback.
    /// DidCollect updates the goal immediately.
    /// </summary>
    public override CollectionResponse NoteClearedTile(GameItem aTile)
    {
        var tile = (Tile)aTile;

        //The call to IsComplete is in HandleGoalCompletions since we want
        //the goal panel to update upon the removal of a goal rather than when it's just completed
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        int numActiveGoals = Mathf.Min(3, goals.Count);
        for (int i = 0; i < numActiveGoals; i++)
        {
            BaklavaGoal goal = goals[i];
			// A goal at zero remaining is skipped, so a finished goal that is not yet removed
			// cannot absorb further items.
			if (goal.itemsToCollect <= 0) continue;
            if (goal.AcceptsTile(tile))
            {
                response.collected = true;
                response.collectionTarget = orders[i].transform.position;
                response.CollectedCallback += orders[i].HandlePieceCollected;
                goal.DidCollect();
                break;
            }
        }
        // Stats are recorded whether or not any goal claimed the tile.
        levelStats.RecordTileCollected(tile);
        return (response);
    }
    
    /// <summary>
    /// Uses the same claiming rule as NoteClearedTile, applied to pieces. The collectionType
    /// argument is not consulted here.
    /// </summary>
    public override CollectionResponse NoteCollectedPiece(GameItem aPiece, CollectionType collectionType)
    {
        var piece = (Piece)aPiece;

        //The call to IsComplete is in HandleGoalCompletions since we want
        //the goal panel to update upon the removal of a goal rather than when it's just completed
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        int numActiveGoals = Mathf.Min(3, goals.Count);
        for (int i = 0; i < numActiveGoals; i++)
        {
            BaklavaGoal goal = goals[i];
			if (goal.itemsToCollect <= 0) continue;
            if (goal.AcceptsPiece(piece))
            {
                response.collected = true;
                response.collectionTarget = orders[i].transform.position;
                response.CollectedCallback += orders[i].HandlePieceCollected;
                goal.DidCollect();
                break;
            }
        }
        levelStats.RecordPieceCollected(piece);
        return (response);
    }

    /// <summary>
    /// Toasts follow the same claiming rule but, unlike tiles, pieces and slices, are not recorded
    /// in levelStats.
    /// </summary>
    public override CollectionResponse NoteCollectedToast(GameObject toast)
    {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        int numActiveGoals = Mathf.Min(3, goals.Count);
        for (int i = 0; i < numActiveGoals; i++)
        {
            BaklavaGoal goal = goals[i];
        	if (goal.itemsToCollect <= 0) continue;
            if (goal.AcceptsToast(toast))
            {
                response.collected = true;
                response.collectionTarget = orders[i].transform.position;
                response.CollectedCallback += orders[i].HandlePieceCollected;
                goal.DidCollect();
                break;
            }
        }
		return (response); 
    }

    /// <summary>
    /// Bottles aim at the order's TargetPosition() rather than its transform position, and nothing
    /// is recorded in levelStats.
    /// </summary>
    public override CollectionResponse NoteCollectedBottle(Bottle bottle)
    {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        int numActiveGoals = Mathf.Min(3, goals.Count);
        for (int i = 0; i < numActiveGoals; i++)
        {
            BaklavaGoal goal = goals[i];
            if (goal.itemsToCollect <= 0) continue;
            if (goal.AcceptsBottle(bottle))
            {
                response.collected = true;
                response.collectionTarget = orders[i].TargetPosition();
                response.CollectedCallback += orders[i].HandlePieceCollected;
                goal.DidCollect();
                break;
            }
        }

		return (response);
    }

    /// <summary>
    /// Slices also target TargetPosition(). The slice is recorded in levelStats even when no goal
    /// takes it.
    /// </summary>
    public override CollectionResponse NoteCollectedPizzaSlice(PizzaSlice aSlice)
    {
        CollectionResponse response = new CollectionResponse();
        response.collected = false;
        int numActiveGoals = Mathf.Min(3, goals.Count);
        for (int i = 0; i < numActiveGoals; i++)
        {
            BaklavaGoal goal = goals[i];
            if (goal.itemsToCollect <= 0) continue;
            if (goal.AcceptsSlice(aSlice))
            {
                response.collected = true;
                response.collectionTarget = orders[i].TargetPosition();
                response.CollectedCallback += orders[i].HandlePieceCollected;
                goal.DidCollect();
                break;
            }
        }
        levelStats.RecordPizzaSliceCollected(aSlice);
        return (response);
    }

    /// <summary>
    /// Scans every remaining goal, active and upcoming, and returns a new list that is empty when
    /// none match.
    /// </summary>
    public override List<BaklavaGoal> GetGoalsWithType(GoalType goalType)
    {
        List<BaklavaGoal> ret = new List<BaklavaGoal>();
        foreach (BaklavaGoal goal in goals)
        {
            if (goal.goalType == goalType)
            {
                ret.Add(goal);
            }
        }

        return ret;
    }

    /// <summary>
    /// Runs at the start of TopPanel.MoveSequenceCompleted. Completed active goals are marked, and
    /// a slot remap is built. The active and upcoming orders are then faded, slid or created to
    /// match the remap. Only after that are the goals removed, LevelWon is checked, the side board
    /// is hidden when three or fewer goals remain, and LevelDataUpdated is called.
    /// </summary>
    protected override void HandleGoalCompletions()
    {
     	//First we collect all the completed goals
        List<BaklavaGoal> removalGoals = new List<BaklavaGoal>(3);
        
        //Remapping indices
        int[] newIndices = new int[6];
        for (int i = 0; i < 6; i++)
        {
            newIndices[i] = 0;
        }

        int numActiveGoals = Mathf.Min(3, goals.Count);
        int numOriginalActiveGoals = numActiveGoals;
        for (int i = 0; i < numActiveGoals; i++)
        {
            BaklavaGoal goal = goals[i];
            
            if (goal.IsComplete())
            {
                removalGoals.Add(goal);
                // -1 marks a slot whose goal is done and must be refilled. Other entries stay 0
                // until the remap loop assigns them.
                newIndices[i] = -1;
                
                levelStats.RecordOrderCompleted(goal);
            }
        }
        
        //And now deal with all the replacements
        int currentNumGoals = goals.Count - removalGoals.Count;

        // Indices from 6 upward lie past the six tracked slots. The count check below turns them
        // into -1 unless goals.Count exceeds them, in which case they name a queued goal beyond
        // the board.
        int unusedIndex = 6;

        //Loop through all orders, finding ones that are completed and reassigning new orders that aren't being used
        //to the new index of the completed order
        for (int i = 0; i < 6; i++)
        {
            // After this loop newIndices[i] holds the old goal index whose order should end up in
            // slot i, or -1 if the slot empties. Example with 5 goals where goal 1 is done: start
            // [0,-1,0,0,0,0]. Slot 1 takes 2, slot 2 takes 3, and slot 3 takes 4. Slot 4 would
            // take 5 and slot 5 gets 6, but both are ≥ 5, giving [0,2,3,4,-1,-1].
            if (newIndices[i] == -1)
            {
                for (int j = i + 1; j < 6; j++)
                {
                    // Taking a source sets it to -1, so when the loop reaches that slot it pulls
                    // from the next one in turn. Later entries still at 0 count as available.
                    if (newIndices[j] != -1)
                    {
                        newIndices[i] = j;
                        newIndices[j] = -1;
                        break;
                    }
                }
                if (newIndices[i] == -1)
                {
                    newIndices[i] = unusedIndex; //no later order can move in here, so we just use any index
                    unusedIndex++;
                }
            }
            else
            {
                newIndices[i] = i;
            }

            //if the index remap is past the number of goals, it becomes -1,
            //to remove completed active orders and also collapse upcoming orders 
            if (newIndices[i] >= goals.Count)
            {
                newIndices[i] = -1;
            }
        }
        
        
        //Find the max time that any of the required gameobjects will need to do their animations
        float maxAnimationTime = 0;
        // The longest remaining completion animation among the original active orders is passed to
        // every FadeOut, SlideIntoSpot and FadeIntoSpot call below, so they all share one value.
        for (int i = 0; i < numOriginalActiveGoals; i++)
        {
            maxAnimationTime = Mathf.Max(maxAnimationTime, orders[i].TimeLeftForCompleteAnimation());
        }
        // now, we go through and move the active orders forward by x places, where x = new index - current index
        for (int i = 0 ; i < numActiveGoals ; i++)
        {
            // Each changed active slot falls into one of three cases: empty it, reuse the order
            // from a later active slot, or build a fresh order for a goal rising from the upcoming
            // range.
            if (newIndices[i] != i)
            {
                if (newIndices[i] == -1)
                {
                    if (orders[i] != null)
                    {
                        orders[i].FadeOut(maxAnimationTime);
                        orders[i] = null;
                    }
                }
                else if (newIndices[i] < numActiveGoals)
                {
                    // Any order still in this slot fades out. The order object from the source
                    // slot is then moved here, and its old slot is cleared so it is not faded
                    // twice.
                    if (orders[i] != null)
                    {
                        orders[i].FadeOut(maxAnimationTime);
                        orders[i] = null;
                    }
                    int oldIndex = newIndices[i];
                    orders[i] = orders[oldIndex];
                    // With fewer than three goals left, the move is instead done by the recentring
                    // SlideIntoSpot calls after this loop.
                    if (currentNumGoals >= 3)
                    {
                        orders[i].SlideIntoSpot(orderPlaceholders[i].transform.position, maxAnimationTime);
                    }
                    orders[newIndices[i]] = null;
                }
                else if (newIndices[i] < goals.Count)
                {
                    if (orders[i] != null)
                    {
                        orders[i].FadeOut(maxAnimationTime);
                        orders[i] = null;
                    }

                    // The new order is placed at this slot, shifted right by the gap between
                    // placeholders 1 and 2, then faded into its place so it appears to arrive from
                    // the right.
                    orders[i] = ((GameObject)Instantiate(orderPlaceholders[0])).GetComponent<CustomerOrder>();
                    PrepareOrder(orders[i], orderPlaceholders[i], goals[newIndices[i]]);
                    Vector3 pos = orders[i].transform.position;
                    float offset = orderPlaceholders[2].transform.position.x - orderPlaceholders[1].transform.position.x;
                    orders[i].transform.position = new Vector3(pos.x + offset, pos.y, pos.z);
                    orders[i].FadeIntoSpot(orderPlaceholders[i].transform.position, maxAnimationTime);
                }
            }
        }
        // Recentres the remaining orders using the same positions that Init uses for one or two
        // goals.
        if (currentNumGoals == 2)
        {
            orders[0].SlideIntoSpot(SpecialPositionForOrder(2, 0), maxAnimationTime);
            orders[1].SlideIntoSpot(SpecialPositionForOrder(2, 1), maxAnimationTime);
        }
        else if (currentNumGoals == 1)
        {
            orders[0].SlideIntoSpot(SpecialPositionForOrder(1, 0), maxAnimationTime);
        }
        
        //Same thing but for upcoming orders
        int maxIndex = Mathf.Min(6, goals.Count);
        // Slots 3 to 5 map to nextOrders[i - 3] and follow the same three cases. A reused order
        // comes from a later upcoming slot. A new UpcomingOrder starts one placeholder gap away
        // vertically before fading in. For the 5-goal example, slot 3 fades the order whose goal
        // moved up, then takes nextOrders[1].
        for (int i = 3 ; i < maxIndex ; i++)
        {
            int oldIndex = newIndices[i];
            int nextOrdersIndex = i - 3;
            if (oldIndex != i)
            {
                if (oldIndex == -1)
                {
                    if (nextOrders[nextOrdersIndex] != null)
                    {
                        nextOrders[nextOrdersIndex].FadeOut(maxAnimationTime);
                        nextOrders[nextOrdersIndex] = null;
                    }
                }
                else if (oldIndex < maxIndex)
                {
                    if (nextOrders[nextOrdersIndex] != null)
                    {
                        nextOrders[nextOrdersIndex].FadeOut(maxAnimationTime);
                        nextOrders[nextOrdersIndex] = null;
                    }
                    nextOrders[nextOrdersIndex] = nextOrders[oldIndex - 3];
                    nextOrders[nextOrdersIndex].SlideIntoSpot(nextPlaceholders[i - 3].transform.position, maxAnimationTime);
                    nextOrders[oldIndex - 3] = null;
                }
                else if (newIndices[i] < goals.Count)
                {
                    if (nextOrders[nextOrdersIndex] != null)
                    {
                        nextOrders[nextOrdersIndex].FadeOut(maxAnimationTime);
                        nextOrders[nextOrdersIndex] = null;
                    }

                    nextOrders[nextOrdersIndex] = ((GameObject)Instantiate(nextPlaceholders[i - 3])).GetComponent<UpcomingOrder>();
                    PrepareOrder(nextOrders[nextOrdersIndex], nextPlaceholders[nextOrdersIndex], (CollectionGoal)goals[oldIndex]);
                    Vector3 pos = nextOrders[i - 3].transform.position;
                    float offset = nextPlaceholders[2].transform.position.y - nextPlaceholders[1].transform.position.y;
                    nextOrders[i - 3].transform.position = new Vector3(pos.x, pos.y + offset, pos.z);
                    nextOrders[i - 3].FadeIntoSpot(nextPlaceholders[i - 3].transform.position, maxAnimationTime);
                }
            }
        }
        //finally, remove everything from the goal list (we don't want to do this before in order to not mess
        //up the indices)
		
        foreach(BaklavaGoal goal in removalGoals)
        {
            goals.Remove(goal);
        }

        // This check runs only after removal, so it sees the final goal count.
        if (goals.Count == 0)
        {
            LevelWon();
        }
		
		// This is reached on every completion pass with three or fewer goals left.
		// SlideOutUpcomingOrdersBoard does nothing once the board is inactive.
		if (goals.Count <= 3)
		{
			SlideOutUpcomingOrdersBoard(0.5f);
		}
        
        LevelDataUpdated();
    }
    
    /// <summary>
    /// orderIndex is an order slot from 0 to 2; an empty slot holds null.
    /// </summary>
    public override Vector3 GetGlobalPositionForOrder(int orderIndex)
    {
        return orders[orderIndex].TargetPosition();
    }

    /// <summary>
    /// Two orders sit between the three placeholders: order 0 at 0.6·p0 + 0.4·p1, and order 1 at
    /// 0.3·p1 + 0.7·p2. Any other count returns the middle placeholder. Example with placeholder x
    /// values −2, 0 and 2: order 0 lands at −1.2 and order 1 at 1.4.
    /// </summary>
    private Vector3 SpecialPositionForOrder(int numOrders, int orderIndex)
    {
        if (numOrders == 2)
        {
            float weight = 0.4f;
            float oppositeWeight = 1 - weight;
            if (orderIndex == 0)
            {
                return oppositeWeight * orderPlaceholders[0].transform.position + weight * orderPlaceholders[1].transform.position;
            }
            else
            {
                weight = 0.3f;
                oppositeWeight = 1 - weight;
                return weight * orderPlaceholders[1].transform.position + oppositeWeight * orderPlaceholders[2].transform.position;
            }
        }
        else
        {
            return orderPlaceholders[1].transform.position;
        }
    }
    
    /// <summary>
    /// Moves the board 2 units right relative to its local position over 0.5 s with linear easing,
    /// after the given delay. DidSlideOutUpcomingOrdersBoard then deactivates it.
    /// </summary>
    private void SlideOutUpcomingOrdersBoard(float delay)
    {
        if (upcomingOrdersBoard.activeSelf)
        {
            HOTween.To(upcomingOrdersBoard.transform, 0.5f, new TweenParms().
                Prop("localPosition", new Vector3(2.0f, 0, 0), true).
                Ease(EaseType.Linear).Delay(delay).OnComplete(DidSlideOutUpcomingOrdersBoard));
        }
    }
    
    private void DidSlideOutUpcomingOrdersBoard()
    {
        upcomingOrdersBoard.SetActive(false);
    }
    
    /// <summary>
    /// Copies the placeholder's parent, local position and scale rather than parenting to the
    /// placeholder itself. It then shows the goal, its remaining count as read before LoadGoal
    /// runs, and its orderID.
    /// </summary>
    private void PrepareOrder(CustomerOrder order, GameObject placeholder, BaklavaGoal goal)
    {
        int amount = goal.itemsToCollect;

        order.transform.parent = placeholder.transform.parent;
        order.transform.localPosition = placeholder.transform.localPosition;
        order.transform.localScale = placeholder.transform.localScale;
        order.gameObject.SetActive(true);

        //The order loads its own sprites and text based on the type of goal it gets passed
        order.LoadGoal(goal);
        order.UpdateNumItems(amount);
		
		order.orderID = goal.orderID;
    }
    
    /// <summary>
    /// An upcoming order shows only the goal's descriptor and orderID, with no remaining count.
    /// </summary>
    private void PrepareOrder(UpcomingOrder order, GameObject placeholder, CollectionGoal goal)
    {
        order.transform.parent = placeholder.transform.parent;
        order.transform.localPosition = placeholder.transform.localPosition;
        order.transform.localScale = placeholder.transform.localScale;
        order.gameObject.SetActive(true);

        order.LoadType(goal.descriptor);
		
		order.orderID = goal.orderID;
    }
}
