// Stand-in for TextMeshPro (TMPro): a text component with a colour. It renders nothing.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : Component
	{
		public string text = "";
		public Color color = new Color(1, 1, 1, 1);
	}
}
