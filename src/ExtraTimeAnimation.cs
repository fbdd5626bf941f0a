/*
 * Shows a "+5" label that rises half a unit and then flies to a given world position, fading and
 * shrinking on the way. The rise and flight run as one sequence whose end destroys the label's
 * object, while the fade and shrink are separate delayed tweens timed to finish with the flight.
 */
using UnityEngine;
using Holoville.HOTween;

public class ExtraTimeAnimation : MonoBehaviour {

	public float StartForEndPosition(Vector3 endPosition) {
		float timeFade = 0.7f;

		TMPro.TextMeshPro pieceFeedback = GetComponent<TMPro.TextMeshPro>();
		pieceFeedback.text = "+5";
		
		float startDimension = 0.6f;
		transform.localScale = new Vector3(startDimension, startDimension, 1);
		
		TweenParms sequenceParams = new TweenParms();
		// The target is relative to the current local position, so callers must place the object
		// before calling.
		sequenceParams.Prop("localPosition", transform.localPosition + new Vector3(0f, 0.5f, 0f));
		sequenceParams.Ease(EaseType.EaseOutQuad);
		Tweener riseTween = HOTween.To(transform, 0.75f, sequenceParams);

		Sequence riseAndMoveSequence = new Sequence();
		riseAndMoveSequence.Append(riseTween);

		sequenceParams = new TweenParms();
		sequenceParams.Prop("position", endPosition);
		// Completion fires after 0.75 + 0.7 = 1.45 s and destroys the object.
		sequenceParams.OnComplete(OnAnimationComplete);
		sequenceParams.Ease(EaseType.EaseOutQuad);
		Tweener moveToTimerTween = HOTween.To(transform, timeFade, sequenceParams);

		riseAndMoveSequence.Append(moveToTimerTween);

		riseAndMoveSequence.Play();
		
		Color fadedColor = new Color32(255,255,255,0);
		// The fade starts at 0.75 + 0.7 * 0.25 = 0.925 s and lasts 0.7 * 0.75 = 0.525 s, so it ends
		// as the label reaches the timer.
		TweenParms parms1 = new TweenParms().Prop("color", new Holoville.HOTween.Plugins.Core.PlugColor32(fadedColor), false).Delay(0.75f + timeFade*0.25f);
		HOTween.To(pieceFeedback, timeFade*0.75f, parms1);
		
		// The shrink starts with the flight at 0.75 s and lasts 0.7 s, so it also ends at 1.45 s.
		parms1 = new TweenParms().Prop("localScale", new Vector3(0.1f,0.1f,1.0f), false).Delay(0.75f);
		HOTween.To(transform, timeFade, parms1);
		
		// Returns 0.7 + 0.6 = 1.3 s, which is shorter than the full 1.45 s sequence.
		return timeFade + 0.6f;
	}

	private void OnAnimationComplete() {
		Destroy(gameObject);
	}
	
}
