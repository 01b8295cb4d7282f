/*
 * Covers smaller pieces: the scene manager that loads the gameplay scene, the debug overlay that
 * collects the log and opens on a multi-touch, and the smoothed frame-time label. It also runs the
 * STB image loader on a BMP built in code, plus a few helpers and event types. Each test builds
 * its own objects after Host.Reset and wires private fields with Host.SetField while the owning
 * object is inactive.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using JalveVio.Core.DebugControl;
using JalveVio.Core.SceneManagement;
using JalveVio.Core.UI;
using STB;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MiscTests
{
    [Fact]
    public void SceneManagerLoadsTheGameplaySceneOnce()
    {
        // Starts the host with a single loaded scene named Boot.
        Host.Reset("Boot");
        // Gameplay becomes loadable, and loading it creates a Level object in it.
        SceneManager.AddToBuild("Gameplay", () => new GameObject("Level"));
        GameObject managerObject = new GameObject("SceneManager");
        managerObject.SetActive(false);
        Host.SetField(managerObject.AddComponent<TonicSceneManager>(), "gameplayScene", "Gameplay");
        managerObject.SetActive(true);
        Assert.Equal(60, Application.targetFrameRate);
        // Activation sets the frame-rate target, but the scene is not loaded yet; that happens on
        // the next frame.
        Assert.Equal(1, SceneManager.sceneCount);
        Host.Frame();
        // Gameplay is loaded next to Boot, at scene index 1.
        Assert.Equal("Gameplay", SceneManager.GetSceneAt(1).name);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Level" && t.gameObject.scene.name == "Gameplay");
        TonicSceneManager.instance.SetGameplaySceneToActiveScene();
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);

        // A second manager finds the scene open already.
        UnityEngine.Object.Instantiate(managerObject);
        Host.Frame();
        // Loading is skipped when Gameplay is open already, so the count stays at 2, but instance
        // no longer refers to the first manager.
        Assert.Equal(2, SceneManager.sceneCount);
        Assert.NotSame(managerObject.GetComponent<TonicSceneManager>(), TonicSceneManager.instance);
    }

    [Fact]
    public void DebugOverlayCollectsTheLogAndOpensOnATouch()
    {
        Host.Reset();
        Canvas debugCanvas = new GameObject("DebugCanvas", typeof(RectTransform)).AddComponent<Canvas>();
        GameObject commands = SceneBuilder.Create("Commands", debugCanvas.transform);
        GameObject log = SceneBuilder.Create("Log", debugCanvas.transform);
        TextMeshProUGUI logText = SceneBuilder.Create("Text", log.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        GameObject managerObject = new GameObject("Debug");
        managerObject.SetActive(false);
        DebugManager manager = managerObject.AddComponent<DebugManager>();
        Host.SetField(manager, "debugCanvas", debugCanvas);
        Host.SetField(manager, "CommandsPanel", commands);
        Host.SetField(manager, "logPanel", log);
        Host.SetField(manager, "logText", logText);
        managerObject.SetActive(true);
        Host.Frame();
        // After the first frame the overlay's canvas is disabled and its object inactive, with the
        // log panel chosen and the commands panel hidden.
        Assert.False(debugCanvas.enabled || debugCanvas.gameObject.activeSelf);
        Assert.True(log.activeSelf && !commands.activeSelf);

        Debug.Log("one");
        Debug.LogWarning("two");
        Debug.LogError("three");
        // Entries come out newest first, each wrapped in a color tag for its log level and
        // followed by a blank line.
        Assert.Equal("<color=#c50000>three</color>\n\n<color=#f1c015>two</color>\n\n<color=#f2f2f2>one</color>\n\n", logText.text);

        // Three touches in a frame open the overlay.
        Input.touchCount = 3;
        Host.Frame();
        Assert.True(debugCanvas.enabled && debugCanvas.gameObject.activeSelf);
        manager.ShowCommands();
        Assert.True(commands.activeSelf && !log.activeSelf);
        manager.Close();
        Host.Frame();
        // Close takes the canvas object down.
        Assert.False(debugCanvas.gameObject.activeSelf);
        Input.touchCount = 2;
        Host.Frame();
        Input.touchCount = 4;
        Host.Frame();
        // A frame at two touches, then one at four, leaves the overlay open.
        Assert.True(debugCanvas.gameObject.activeSelf);
        manager.ShowLog();
        Assert.True(log.activeSelf && !commands.activeSelf);

        manager.ResetAll();
        Assert.Equal("", logText.text);
        managerObject.SetActive(false);
        Debug.Log("four");
        // ResetAll clears the collected text, and a deactivated manager does not pick up later log
        // messages.
        Assert.Equal("", logText.text);
    }

    [Fact]
    public void FpsDisplayDrawsTheSmoothedFrameTime()
    {
        Host.Reset();
        new GameObject("FPS").AddComponent<FPSDisplay>();
        Time.unscaledDeltaTime = 0.02f;
        Host.Frame();
        // The first frame shows 2.0 ms, a tenth of the 20 ms delta. The label climbs toward the
        // real frame time and reads 20.0 ms after 200 more frames.
        Assert.Equal("2.0 ms (500 fps)", GUI.drawnLabels.Single().text);
        for (int i = 0; i < 200; i++) { Host.Frame(); }
        var label = GUI.drawnLabels.Single();
        Assert.Equal("20.0 ms (50 fps)", label.text);
        Assert.Equal(21f, label.rect.height);
        Assert.Equal(21, label.style.fontSize);
    }

    /// <summary>A 2 x 2, 24-bit BMP: red, green on top; blue, white below.</summary>
    static byte[] Bitmap()
    {
        // 54 header bytes (14 for the file header, 40 for the info header) plus 16 pixel bytes:
        // each 2-pixel row is 6 bytes padded to 8, and there are two rows.
        byte[] file = new byte[54 + 16];
        file[0] = (byte)'B';
        file[1] = (byte)'M';
        // File size field, 70 here.
        BitConverter.GetBytes(file.Length).CopyTo(file, 2);
        // Offset where the pixel data starts, right after the headers.
        BitConverter.GetBytes(54).CopyTo(file, 10);
        // Info header size, width, height, one plane and 24 bits per pixel. The fields left at
        // zero mean no compression.
        BitConverter.GetBytes(40).CopyTo(file, 14);
        BitConverter.GetBytes(2).CopyTo(file, 18);
        BitConverter.GetBytes(2).CopyTo(file, 22);
        BitConverter.GetBytes((short)1).CopyTo(file, 26);
        BitConverter.GetBytes((short)24).CopyTo(file, 28);
        // Rows bottom up, BGR, padded to four bytes.
        new byte[] { 255, 0, 0, 255, 255, 255, 0, 0, 0, 0, 255, 0, 255, 0, 0, 0 }.CopyTo(file, 54);
        return file;
    }

    [Fact]
    public void StbImageLoaderDecodesToRgba()
    {
        byte[] bytes = Bitmap();
        IntPtr data = STBImageLoader.LoadTextureDataFromByteArray(bytes, out int width, out int height, out int channels, out int length);
        byte[] pixels = new byte[length];
        Marshal.Copy(data, pixels, 0, length);
        STBImageLoader.UnloadTextureData(data);
        // Channels reports the file's own 3, while the data is 4 bytes per pixel: 2 × 2 × 4 = 16.
        Assert.Equal((2, 2, 3, 16), (width, height, channels, length));
        Assert.Equal(new byte[] { 255, 0, 0, 255, 0, 255, 0, 255, 0, 0, 255, 255, 255, 255, 255, 255 }, pixels);

        IntPtr input = Marshal.AllocHGlobal(bytes.Length);
        Marshal.Copy(bytes, 0, input, bytes.Length);
        IntPtr fromPointer = STBImageLoader.LoadTextureFromDataPointer(input, bytes.Length, out width, out height, out channels, out length);
        // The input buffer is freed before the result is read, so the decoded data does not depend
        // on it.
        Marshal.FreeHGlobal(input);
        Assert.Equal(pixels[4], Marshal.ReadByte(fromPointer, 4));
        Assert.Equal((2, 2, 16), (width, height, length));
        STBImageLoader.UnloadTextureData(fromPointer);

        // Five bytes that are no known image format give IntPtr.Zero.
        Assert.Equal(IntPtr.Zero, STBImageLoader.LoadTextureDataFromByteArray(new byte[] { 1, 2, 3, 4, 5 }, out width, out height, out channels, out length));
    }

    [Fact]
    public void SmallHelpers()
    {
        Host.Reset();
        GameObject stringsObject = new GameObject("Strings");
        stringsObject.SetActive(false);
        HelpfulUIStrings strings = stringsObject.AddComponent<HelpfulUIStrings>();
        Host.SetField(strings, "pointIconTextInLine", "<sprite=0>");
        Host.SetField(strings, "currencyIconTextInLine", "<sprite=1>");
        stringsObject.SetActive(true);
        // The instance is set when the object is activated, and it exposes the two inline strings
        // as they were wired.
        Assert.Same(strings, HelpfulUIStrings.instance);
        Assert.Equal("<sprite=0> <sprite=1>", HelpfulUIStrings.instance.PointIconTextInLine + " " + HelpfulUIStrings.instance.CurrencyIconTextInLine);

        Assert.True(MathfExtensions.Approximately(1f, 1.25f, 0.5f));
        // A difference of 0.25 is within a 0.5 tolerance. A difference of exactly 0.5 returns
        // false, so the bound is excluded.
        Assert.False(MathfExtensions.Approximately(1f, 1.5f, 0.5f));

        Color received = default;
        ColorChangedEvent colorChanged = new ColorChangedEvent();
        colorChanged.AddListener(c => received = c);
        colorChanged.Invoke(new Color(1, 0, 0, 1));
        Assert.Equal(new Color(1, 0, 0, 1), received);
        float sum = 0;
        HSVChangedEvent hsvChanged = new HSVChangedEvent();
        hsvChanged.AddListener((h, s, v) => sum = h + s * 10 + v * 100);
        hsvChanged.Invoke(1, 2, 3);
        // 1 + 2 × 10 + 3 × 100 = 321, which shows the arguments arrive in hue, saturation, value
        // order.
        Assert.Equal(321f, sum);
    }
}
