using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Serializable so Unity can show and save its listeners in the inspector.
/// </summary>
[Serializable]
public class ColorChangedEvent : UnityEvent<Color> { } //Function definition for use in editor events

/// <summary>
/// For Use With Color Mark Utility, Forwards OnChange Event On Detected Change
/// </summary>
[Serializable]
public class HSVChangedEvent : UnityEvent<float, float, float> { } //Function definition for use in editor events
