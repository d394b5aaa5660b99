// Stand-in for the Unity engine's UI (UnityEngine.UI: Graphic, Text, Image, CanvasScaler). State only:
// the start prints the active texts and images; nothing is drawn.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float matchWidthOrHeight = 1f;
	}
}
