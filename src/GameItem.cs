using UnityEngine;

/// <summary>
/// Base of everything the board clears or collects and hands to the top panel.
/// </summary>
public class GameItem : MonoBehaviour
{
}
