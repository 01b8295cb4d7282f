using DG.Tweening;
using TMPro;
using JalveVio.Core.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// Mirrors a JalveVioToggle's isOn in its label; fields must be assigned before Awake runs.
/// </summary>
[RequireComponent(typeof(JalveVioToggle))]
public class JalveVioToggleText : MonoBehaviour
{
	[SerializeField]
	private JalveVioToggle toggle;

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

	private UnityEvent<bool> onChangeEvent;
	private bool initialSet;

	// Use this for initialization
	private void Awake()
	{
		// Listen for an event
		toggle.onChangeEvent.AddListener(OnChange);
		// Direct value changes may not raise onChangeEvent, so both sources are listened to.
		toggle.onValueDirectlyChanged += UpdateText;

		// Set the graphic appropriately at the start
		UpdateText();

		// From here on, colour changes fade; the first set in Awake is instant so the scene does
		// not start mid-fade.
		initialSet = true;
	}

	private void OnDestroy()
	{
		// Unsubscribes so the toggle does not call into a destroyed component.
		toggle.onValueDirectlyChanged -= UpdateText;
		toggle.onChangeEvent.RemoveListener(OnChange);
	}

	private void OnChange(bool value)
	{
		UpdateText();
	}

	private void UpdateText()
	{
		// Do we need to change text?
		if(updateString)
			text.text = toggle.isOn?onString:offString;

		// Do we need to change color?
		if(useColor)
		{
			// Unlike the group label, this never takes an animated flag; every change after Awake
			// fades over colorChangeTime.
			if(initialSet)
				DOTween.To(()=> text.color,
					x=> text.color = x,
					toggle.isOn?(onColor):(offColor),
					colorChangeTime);
			// First set (when scene starts) - just change it instantly
			else
				text.color = toggle.isOn?onColor:offColor;
		}
	}
}
