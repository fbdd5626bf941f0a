using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

/// <summary>
/// An order in the upcoming row: shows only the kind of its goal. CustomerOrder builds on it.
/// </summary>
public class UpcomingOrder : MonoBehaviour
{
	public int orderID;
	public SpriteRenderer icon;

	public void LoadType(PieceDescriptor descriptor) {
		icon.sprite = Resources.Load<Sprite>(descriptor.kind);
	}

	public void SlideIntoSpot(Vector3 position, float delay) {
		HOTween.To(transform, 0.3f, new TweenParms().Prop("position", position).Ease(EaseType.EaseOutQuad).Delay(delay));
	}

	// Starts transparent and shows while it slides in.
	public void FadeIntoSpot(Vector3 position, float delay) {
		icon.color = new Color32(255, 255, 255, 0);
		HOTween.To(icon, 0.3f, new TweenParms().Prop("color", new PlugColor32(new Color32(255, 255, 255, 255))).Delay(delay));
		SlideIntoSpot(position, delay);
	}

	public void FadeOut(float delay) {
		HOTween.To(icon, 0.3f, new TweenParms().Prop("color", new PlugColor32(new Color32(255, 255, 255, 0))).Delay(delay).OnComplete(DidFadeOut));
	}

	private void DidFadeOut() {
		Destroy(gameObject);
	}
}
