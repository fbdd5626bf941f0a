using UnityEngine;

/// <summary>
/// Holds whether touch input reaches its object.
/// </summary>
public class TouchInputValve : MonoBehaviour
{
	public bool inputEnabled = true;
}
