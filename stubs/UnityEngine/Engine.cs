// Stand-in for Unity's Time, Screen, Input, Application, Debug and GUI. The setters and Set*
// methods marked "the stand-in's own" are how the host plays the player's part.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum KeyCode { LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, LeftCommand, RightCommand }

	public static class Time
	{
		/// <summary>Setter: the stand-in's own.</summary>
		public static float deltaTime { get; set; } = 1f / 60f;
		/// <summary>Setter: the stand-in's own.</summary>
		public static float unscaledDeltaTime { get; set; } = 1f / 60f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = 1f / 60f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		static Rect? safeAreaValue;

		/// <summary>Setter: the stand-in's own.</summary>
		public static int width { get; set; } = 1920;
		/// <summary>Setter: the stand-in's own.</summary>
		public static int height { get; set; } = 1080;
		/// <summary>The whole screen unless the host sets one (setter: the stand-in's own).</summary>
		public static Rect safeArea { get => safeAreaValue ?? new Rect(0, 0, width, height); set => safeAreaValue = value; }

		internal static void Reset()
		{
			width = 1920;
			height = 1080;
			safeAreaValue = null;
		}
	}

	public static class Input
	{
		static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		/// <summary>Setter: the stand-in's own.</summary>
		public static Vector3 mousePosition { get; set; }
		/// <summary>Setter: the stand-in's own.</summary>
		public static int touchCount { get; set; }

		public static bool GetMouseButton(int button) => held[button];
		public static bool GetMouseButtonDown(int button) => down[button];
		public static bool GetMouseButtonUp(int button) => up[button];
		public static bool GetKey(KeyCode key) => keys.Contains(key);

		/// <summary>The stand-in's own: presses or releases a mouse button before the next frame.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !held[button]) { down[button] = true; }
			if (!pressed && held[button]) { up[button] = true; }
			held[button] = pressed;
		}

		/// <summary>The stand-in's own: holds or lets go of a key.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) { keys.Add(key); } else { keys.Remove(key); }
		}

		internal static void EndFrame()
		{
			down = new bool[3];
			up = new bool[3];
		}

		internal static void Reset()
		{
			held = new bool[3];
			EndFrame();
			keys.Clear();
			mousePosition = Vector3.zero;
			touchCount = 0;
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>True in play mode; the host may set edit mode (setter: the stand-in's own).</summary>
		public static bool isPlaying { get; set; } = true;

		internal static void Log(string message, LogType type)
		{
			Console.WriteLine("[" + type + "] " + message);
			logMessageReceived?.Invoke(message, Environment.StackTrace, type);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Application.Log(message?.ToString(), LogType.Log);
		public static void LogWarning(object message) => Application.Log(message?.ToString(), LogType.Warning);
		public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
		public static void LogException(Exception exception) => Application.Log(exception.ToString(), LogType.Exception);
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>The stand-in's own: the labels drawn in this frame's OnGUI.</summary>
		public static readonly List<(Rect rect, string text, GUIStyle style)> drawnLabels = new List<(Rect, string, GUIStyle)>();

		public static void Label(Rect position, string text, GUIStyle style) => drawnLabels.Add((position, text, style));
	}
}
