// Stand-in for TextMeshPro: a UI text graphic with its text and colour.
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		public string text = "";
	}
}
