using UnityEngine;

namespace Baklava
{
	public static class Functions
	{
		// The size of the world that the main camera shows.
		public static Vector3 GetWorldSize() {
			Camera camera = Camera.main;
			float height = 2 * camera.orthographicSize;
			return(new Vector3(height * camera.aspect, height, 0));
		}

		public static void SetTouchInputEnabled(GameObject obj, bool enabled) {
			obj.GetComponent<TouchInputValve>().inputEnabled = enabled;
		}
	}
}
