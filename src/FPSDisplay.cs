/*
 * Shows a smoothed frame time and frame rate as a small dark blue label in the top-left corner,
 * using unscaled time so time scale has no effect.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    
    void Update ()
    {
        // Moving average: each frame moves the estimate 10% toward the new delta, so 0.020 s
        // followed by a 0.016 s frame gives 0.0196 s.
        deltaTime += ((Time.unscaledDeltaTime) - deltaTime) * .1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style= new GUIStyle();

        // Label height and font size are both 2% of screen height.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);

        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f); 

        float ms = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);

        GUI.Label(rect, text, style);
    }
}
