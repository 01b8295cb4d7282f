using DG.Tweening;
using TMPro;
using UnityEngine;


/// <summary>
/// Label driven by a group toggle: switches text and colour to match on or off.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class JalveVioToggleGroupToggleText : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI text;

	[SerializeField]
	private bool useColor;

	// Should we update the text string on the toggle?
	[SerializeField]
	private bool updateString = true;

	[SerializeField]
	private string onString = string.Empty;

	[SerializeField]
	private string offString = string.Empty;

	[SerializeField]
	private Color onColor = Color.white;

	[SerializeField]
	private Color offColor = Color.white;

	[SerializeField]
	private float colorChangeTime;

	// Called from a JalveVio Toggle - should we update our text string
	// and color?
	public void UpdateText(bool isOn, bool animated)
	{
		// Do we need to change text?
		if(updateString)
			text.text = isOn?onString:offString;


		// Do we need to change color?
		if(useColor)
		{
			// Tweens from the current colour, so a change mid-fade continues from wherever it is.
			if(animated)
				DOTween.To(()=> text.color,
					x=> text.color = x,
					isOn?(onColor):(offColor),
					colorChangeTime);
			// Disregard animation setting - just change color instantly 
			else
				text.color = isOn?onColor:offColor;
		}
	}
}
