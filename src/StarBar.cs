/*
 * Shows score progress as the x scale of a fill object and a row of star objects. SetPercentage
 * clamps the fill at 1, tweens it over 0.3 seconds or sets it at once, and shows the first
 * numStars stars.
 */
using UnityEngine;
using Holoville.HOTween;

public class StarBar : MonoBehaviour
{
	public GameObject fill;
	public GameObject[] stars;

	public void SetPercentage(float percentage, int numStars, bool animated) {
		// Scores past a full bar keep it full.
		Vector3 scale = new Vector3(Mathf.Min(percentage, 1.0f), 1, 1);
		if (animated) {
			HOTween.To(fill.transform, 0.3f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseOutQuad));
		}
		else {
			fill.transform.localScale = scale;
		}
		for (int i = 0; i < stars.Length; i++) {
			stars[i].SetActive(i < numStars);
		}
	}
}
