using System;
using UnityEngine;

/// <summary>
/// The panel's answer when the board collects an item: whether an order takes it and where it flies.
/// </summary>
public class CollectionResponse
{
	public bool collected;
	public Vector3 collectionTarget;
	// The board calls this with the item once it has reached collectionTarget.
	public Action<GameItem> CollectedCallback;
}
