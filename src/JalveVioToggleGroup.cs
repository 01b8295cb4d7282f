using System;
using System.Collections.Generic;
using JalveVio.Core.UI;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Keeps at most one toggle on; Configure must run once before selection, and later calls are
/// ignored.
/// </summary>
public class JalveVioToggleGroup : MonoBehaviour
{
	[Serializable]
	public class SelectedToggleChangedEvent :
		UnityEvent<int>
	{ }

	[SerializeField]
	public SelectedToggleChangedEvent onChangeEvent;
	private bool configured;

	public JalveVioToggleGroupToggle SelectedToggle { get; private set; }

	// List of toggles in the group
	[SerializeField]
	public List<JalveVioToggleGroupToggle>
		toggles = new List<JalveVioToggleGroupToggle>();

	// Use this for initialization
	public void Configure(bool animated, int? startingOn=null)
	{
		// Repeat calls would reset every toggle's state, so only the first one counts.
		if(configured)
			return;
		
		for(int i = 0; i < toggles.Count; i++)
		{
			var toggle = toggles[i];

			// Configure each of our toggles with a ref to us
			toggle.Configure(this);

			// Set the initial state of each of our toggles:
			// only the starting one (if any) is on
			if(startingOn != null)
				toggle.SetState(i == startingOn.GetValueOrDefault(), animated);
			else
				toggle.SetState(false, animated);
			if(i == startingOn)
				SelectedToggle = toggle;
		}

		configured = true;
	}

	public void SetSelectedToggle(int index, bool animated, bool castEvent)
	{
		if(!configured)
			Debug.LogWarning("Attempint to set toggle on an unconfigured toggle group");

		// Also catches -1 from IndexOf when the clicked toggle is not in the list.
		if(index < 0 || index >= toggles.Count) {
			Debug.LogWarning("Index for toggle group too high");
			return;
		}

		var toggle = toggles[index];

		// Dont do something if its the same value
		if(SelectedToggle == toggle)
			return;

		// Set our new selected toggle
		SelectedToggle = toggle;

		// Loop through each toggle and set its new state
		// (SelectedToggle is the new selected one)
		foreach(var t in toggles)
		{
			// Writes every toggle, not just the old and new, so states stay consistent even after
			// Configure's startingOn.
			t.SetState(t == SelectedToggle, animated);
		}

		// Callers restoring saved state can pass false to avoid re-triggering listeners.
		if(castEvent)
			onChangeEvent.Invoke(index);
	}

	// Callback from one of the toggles - they have been selected/deslected
	public void HandleToggleClicked(JalveVioToggleGroupToggle toggle)
	{
		SetSelectedToggle(toggles.IndexOf(toggle), true, true);
	}
}
