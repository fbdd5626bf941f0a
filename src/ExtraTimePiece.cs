/*
 * Implements a board piece that does not fall, cannot be collected and protects its tile. Its only
 * reaction is to a neighbouring explosion: unless the game is over, it plays its glow and
 * particles and spawns an ExtraTimeAnimation that flies from the piece to the panel's move
 * display. It then asks the panel to add 5 extra time over the animation's returned duration.
 * Sorting is read from and written to the timer sprite's renderer.
 */
using Baklava;
using UnityEngine;

public class ExtraTimePiece : Piece {

	public GameObject background;
	public GameObject shadow;
	public GameObject dustParticle;
	public GameObject starParticle;
	public Animator glowAnimator;
	public GameObject timerSprite;
	
	private void Awake() {
		_fallType = FallType.DoesNotFall;
		_isCollectable = false;
		_isTileProtector = true;
		_isCollectableWithPowerups = false;
		_isCollectableWithSuperItems = false;
	}
	
	protected override void HandleSingleNeighboringExplosionLogical() {
		// This check stops the bonus from being awarded after the game has ended.
		if (!GameController.shared.gameover) {
			ExtraTimeWon();
		}
	}
	
	/// <summary>
	/// Left empty because all visual feedback runs in ExtraTimeWon during the logical handling.
	/// </summary>
	protected override void HandleSingleNeighboringExplosionAnimation() {
	}
	
	public override void SuperItemExplosionOccurred(SuperItemType superItemType) { }
	
    private void ExtraTimeWon() {
		GlowAndParticleEffects();
		animator.SetTrigger("ExtraTimeWon");
		
		GameObject aTimeAnimation = Instantiate(GameResources.shared.timeAnimationPrefab) as GameObject;
		ExtraTimeAnimation aTimeAnimationComponent = aTimeAnimation.GetComponent<ExtraTimeAnimation>();
		// The position is set before StartForEndPosition because the rise is computed from the
		// current position.
		aTimeAnimationComponent.transform.position = transform.position;
		
		float totalAnimationTime = aTimeAnimationComponent.StartForEndPosition(GameController.shared.currentPanel.MoveDisplayPosition());
		
		// The 5 matches the "+5" label, and the returned 1.3 s times the panel's update.
		GameController.shared.currentPanel.AddExtraTimeWithAnimation(5, totalAnimationTime);
		
		var sManager = UIController.shared.audioManager;
		sManager.PlaySound(sManager.cupcakeBake);
	}
	
	public override void LoadPiece(PieceDescriptor aDescriptor) {
		descriptor = aDescriptor;
	}
	
	protected override string SortingLayerName() {
		return timerSprite.renderer.sortingLayerName;
	}
	
	protected override int SortingOrder() {
		return timerSprite.renderer.sortingOrder;
	}
	
	protected override void SetSorting(string sortingLayer, int sortingOrder) {
		timerSprite.renderer.sortingLayerName = sortingLayer;
		timerSprite.renderer.sortingOrder = sortingOrder;
	}
	
	private void GlowAndParticleEffects() {
	    
		glowAnimator.SetTrigger("Glow");
		
		// Deactivating and then reactivating each particle object lets the effect replay on every
		// win.
		dustParticle.SetActive(false);
		dustParticle.SetActive (true);
		starParticle.SetActive(false);
		starParticle.SetActive (true);
	}
	
}
