using UnityEngine;

/// <summary>
/// A board piece. A plain piece is a Piece with a descriptor; special pieces override the virtual
/// handlers below.
/// </summary>
public class Piece : GameItem
{
	public PieceDescriptor descriptor;

	protected FallType _fallType = FallType.Falls;
	protected bool _isCollectable = true;
	protected bool _isTileProtector;
	protected bool _isCollectableWithPowerups = true;
	protected bool _isCollectableWithSuperItems = true;

	// Looked up on use, since subclasses such as ExtraTimePiece declare their own Awake.
	protected Animator animator {
		get { return(GetComponent<Animator>()); }
	}

	public virtual void LoadPiece(PieceDescriptor aDescriptor) {
		descriptor = aDescriptor;
	}

	public virtual void SuperItemExplosionOccurred(SuperItemType superItemType) {
	}

	// The board calls this when a piece next to this one explodes.
	public void HandleSingleNeighboringExplosion() {
		HandleSingleNeighboringExplosionLogical();
		HandleSingleNeighboringExplosionAnimation();
	}

	protected virtual void HandleSingleNeighboringExplosionLogical() {
	}

	protected virtual void HandleSingleNeighboringExplosionAnimation() {
	}

	// The board layers a moving piece right above the one it passes.
	public void SortAbove(Piece other) {
		SetSorting(other.SortingLayerName(), other.SortingOrder() + 1);
	}

	protected virtual string SortingLayerName() {
		return(GetComponent<SpriteRenderer>().sortingLayerName);
	}

	protected virtual int SortingOrder() {
		return(GetComponent<SpriteRenderer>().sortingOrder);
	}

	protected virtual void SetSorting(string sortingLayer, int sortingOrder) {
		GetComponent<SpriteRenderer>().sortingLayerName = sortingLayer;
		GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
	}
}

public enum FallType { Falls, DoesNotFall }

public enum SuperItemType { Bomb }

public enum CollectionType { Match }
