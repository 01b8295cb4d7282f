/*
 * Exercises the UI controls by building a canvas scene, driving the mouse through SceneBuilder and
 * Input, and moving time on with Host.Frame and Host.RunFor. The controls covered are a throttled
 * button, a two-state toggle with a label, a three-state toggle, a toggle group and a text number
 * tweener. Each control test calls BuildScene first, which resets the host and empties the
 * warnings list that the log handler fills, so warning assertions only see the current test's
 * messages. Control creates each control on an inactive object, so Host.SetField can wire private
 * fields before Unity runs the component's Awake and OnEnable on activation.
 */
using System.Collections.Generic;
using DG.Tweening;
using JalveVio.Core.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ControlTests
{
    Canvas canvas;
    /// <summary>
    /// Warning-level log text only; tests assert on exact messages.
    /// </summary>
    List<string> warnings = new List<string>();

    void BuildScene()
    {
        Host.Reset();
        canvas = SceneBuilder.CreateCanvas();
        canvas.gameObject.SetActive(true);
        warnings.Clear();
        // Only LogType.Warning entries are kept; errors and plain logs pass through unrecorded.
        Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Warning) { warnings.Add(message); } };
    }

    /// <summary>A control with an image and an animator, its button wired to the animator, 200 x 100 at (x, 500).</summary>
    T Control<T>(string name, float x) where T : Component
    {
        GameObject gameObject = SceneBuilder.Create(name, canvas.transform, new Rect(x, 500, 200, 100), typeof(Image), typeof(Animator));
        // Adding T while the object is inactive holds back its Awake and OnEnable until the caller
        // activates it after setting fields.
        gameObject.SetActive(false);
        T control = gameObject.AddComponent<T>();
        // Assumes every T used here leaves a JalveVioButton on the object, because the
        // GetComponent result is used without a null check.
        gameObject.GetComponent<JalveVioButton>().animationController = gameObject.GetComponent<Animator>();
        return control;
    }

    static void Press(Vector2 at)
    {
        SceneBuilder.MoveMouse(at);
        Input.SetMouseButton(0, true);
        Host.Frame();
    }

    static void Release(Vector2 at)
    {
        // Unlike Press, this sets the position directly instead of going through MoveMouse, so the
        // position change and the button-up are seen in the same frame.
        Input.mousePosition = at;
        Input.SetMouseButton(0, false);
        Host.Frame();
    }

    [Fact]
    public void ButtonClicksOncePerReleaseOverItAndThrottles()
    {
        BuildScene();
        JalveVioButton button = Control<JalveVioButton>("Button", 500);
        button.gameObject.SetActive(true);
        Animator animator = button.animationController;
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        Vector2 over = new Vector2(500, 500), away = new Vector2(900, 900);

        // One full click over the button counts once and sets the animator's Submit bool.
        SceneBuilder.Click(over);
        Assert.Equal(1, clicks);
        Assert.True(animator.GetBool("Submit"));

        // Presses during the throttle are ignored.
        SceneBuilder.Click(over);
        // Still 1: the second click lands inside the throttle window opened by the first.
        Assert.Equal(1, clicks);

        // Leaving while pressed cancels; coming back shows pressed again.
        Host.RunFor(0.75f);
        Press(over);
        // A fresh press clears Submit left from the earlier click.
        Assert.False(animator.GetBool("Submit"));
        SceneBuilder.MoveMouse(away);
        // Leaving while held sets Cancel; coming back sets Pressed and clears Cancel again.
        Assert.True(animator.GetBool("Cancel"));
        SceneBuilder.MoveMouse(over);
        Assert.True(animator.GetBool("Pressed"));
        Assert.False(animator.GetBool("Cancel"));
        SceneBuilder.MoveMouse(away);
        Release(away);
        // The release happens away from the button, so no click is counted.
        Assert.Equal(1, clicks);

        button.desiredInteractableState = false;
        // A frame must pass before interactable follows desiredInteractableState; a click
        // meanwhile counts nothing.
        Host.Frame();
        Assert.False(button.interactable);
        SceneBuilder.Click(over);
        Assert.Equal(1, clicks);
        button.desiredInteractableState = true;
        // Checked after 0.8 s, past the throttle window of the last counted click.
        Host.RunFor(0.8f);
        Assert.True(button.interactable);

        // A send delay locks the button until the throttle ends.
        button.delayBeforeSendClick = 0.1f;
        SceneBuilder.Click(over);
        Assert.Equal(2, clicks);
        // The click counts at once, but the button stays locked: still off at 0.5 s, back on by
        // 0.8 s.
        Assert.False(button.interactable);
        Host.RunFor(0.5f);
        Assert.False(button.interactable);
        Host.RunFor(0.3f);
        Assert.True(button.interactable);
    }

    [Fact]
    public void ToggleFlipsOnClickAndItsLabelFollows()
    {
        BuildScene();
        JalveVioToggleText toggleText = Control<JalveVioToggleText>("Toggle", 500);
        JalveVioToggle toggle = toggleText.GetComponent<JalveVioToggle>();
        // The toggle has its own animator field, separate from the button's animationController
        // set in Control, so both are wired.
        Host.SetField(toggle, "animator", toggle.GetComponent<Animator>());
        TextMeshProUGUI label = SceneBuilder.Create("Label", toggle.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        Host.SetField(toggleText, "toggle", toggle);
        Host.SetField(toggleText, "text", label);
        Host.SetField(toggleText, "useColor", true);
        Host.SetField(toggleText, "onString", "ON");
        Host.SetField(toggleText, "offString", "OFF");
        Color green = new Color(0, 1, 0, 1), red = new Color(1, 0, 0, 1);
        Host.SetField(toggleText, "onColor", green);
        Host.SetField(toggleText, "offColor", red);
        Host.SetField(toggleText, "colorChangeTime", 0.5f);
        List<bool> changes = new List<bool>();
        toggle.onChangeEvent.AddListener(changes.Add);
        toggle.gameObject.SetActive(true);
        // Activation applies the starting off state straight away: text and color are already
        // final with no tween.
        Assert.Equal("OFF", label.text);
        Assert.Equal(red, label.color);

        SceneBuilder.Click(new Vector2(500, 500));
        Assert.True(toggle.isOn);
        Assert.Equal(new[] { true }, changes);
        Assert.True(toggle.GetComponent<Animator>().GetBool("On"));
        Assert.Equal("ON", label.text);
        // The text switches at once, but the color only reaches green after colorChangeTime (0.5
        // s).
        Assert.NotEqual(green, label.color);
        Host.RunFor(0.5f);
        Assert.Equal(green, label.color);

        toggle.SetState(false, false);
        Assert.False(toggle.isOn);
        Assert.False(toggle.GetComponent<Animator>().GetBool("On"));
        Assert.Equal("OFF", label.text);
        // With false as its second argument SetState still updates the animator and label but adds
        // nothing to changes.
        Assert.Single(changes);

        toggle.gameObject.SetActive(false);
        toggle.SetState(true, false);
        // On an inactive toggle SetState leaves isOn unchanged and logs a warning instead.
        Assert.False(toggle.isOn);
        Assert.Contains("Attempting to set state on a toggle that is not active", warnings);

        toggle.gameObject.SetActive(true);
        toggle.SetDisabled(true);
        // Waiting 0.8 s first puts the click past any throttle window, so only SetDisabled
        // explains isOn staying false.
        Host.RunFor(0.8f);
        SceneBuilder.Click(new Vector2(500, 500));
        Assert.False(toggle.isOn);

        // Without an animator a state set in code still changes and notifies.
        Host.SetField(toggle, "animator", null);
        toggle.SetState(true, false);
        Assert.True(toggle.isOn);
        Assert.Equal("ON", label.text);
    }

    [Fact]
    public void ThreeStateToggleClicksBetweenOnAndOffAndSetsMed()
    {
        BuildScene();
        JalveVioThreeStateToggle toggle = Control<JalveVioThreeStateToggle>("Toggle", 500);
        Host.SetField(toggle, "animator", toggle.GetComponent<Animator>());
        toggle.gameObject.SetActive(true);
        Animator animator = toggle.GetComponent<Animator>();
        List<JalveVioThreeStateToggle.ThreeStateToggleState> changes = new List<JalveVioThreeStateToggle.ThreeStateToggleState>();
        toggle.onChangeEvent.AddListener(changes.Add);
        int direct = 0;
        toggle.onValueDirectlyChanged = () => direct++;

        // From the toggle's starting state a click gives Off; the animator's OnState integer is 0
        // for Off, 1 for On, 2 for Med.
        SceneBuilder.Click(new Vector2(500, 500));
        Assert.Equal(JalveVioThreeStateToggle.ThreeStateToggleState.Off, toggle.CurrentState);
        Assert.Equal(0, animator.GetInteger("OnState"));
        // Clears the throttle so the next click is counted.
        Host.RunFor(0.8f);
        SceneBuilder.Click(new Vector2(500, 500));
        Assert.Equal(1, animator.GetInteger("OnState"));
        Assert.Equal(new[] { JalveVioThreeStateToggle.ThreeStateToggleState.Off, JalveVioThreeStateToggle.ThreeStateToggleState.On }, changes);

        toggle.SetState(JalveVioThreeStateToggle.ThreeStateToggleState.Med, true);
        toggle.SetState(JalveVioThreeStateToggle.ThreeStateToggleState.Med, true);
        Assert.Equal(2, animator.GetInteger("OnState"));
        // Setting the same state twice calls onValueDirectlyChanged once.
        Assert.Equal(1, direct);
        toggle.HandleClick();
        Assert.Equal(JalveVioThreeStateToggle.ThreeStateToggleState.On, toggle.CurrentState);
        // The two SetState calls and HandleClick together add one entry to changes, with
        // HandleClick moving Med to On.
        Assert.Equal(3, changes.Count);
        Host.SetField(toggle, "animator", null);
        toggle.SetState(JalveVioThreeStateToggle.ThreeStateToggleState.Off, false);
        // Without an animator, and with false as the second argument, SetState still calls
        // onValueDirectlyChanged.
        Assert.Equal(2, direct);
    }

    [Fact]
    public void ToggleGroupSelectsTheClickedToggle()
    {
        BuildScene();
        GameObject groupObject = SceneBuilder.Create("Group", canvas.transform);
        // The group stays inactive until its toggles are wired and the unconfigured warning has
        // been checked.
        groupObject.SetActive(false);
        JalveVioToggleGroup group = groupObject.AddComponent<JalveVioToggleGroup>();
        List<TextMeshProUGUI> labels = new List<TextMeshProUGUI>();
        for (int i = 0; i < 3; i++)
        {
            // Toggles sit at x = 300, 600 and 900, so clicks at those points pick toggles 0, 1 and
            // 2.
            JalveVioToggleGroupToggle toggle = Control<JalveVioToggleGroupToggle>("Toggle" + i, 300 + 300 * i);
            Host.SetField(toggle, "animator", toggle.GetComponent<Animator>());
            // worldPositionStays is true, so the toggle keeps the position Control gave it.
            toggle.transform.SetParent(groupObject.transform, true);
            toggle.gameObject.SetActive(true);
            JalveVioToggleGroupToggleText text = SceneBuilder.Create("Label", toggle.transform, typeof(JalveVioToggleGroupToggleText)).GetComponent<JalveVioToggleGroupToggleText>();
            Host.SetField(text, "text", text.GetComponent<TextMeshProUGUI>());
            Host.SetField(text, "onString", "on");
            Host.SetField(text, "offString", "off");
            Host.SetField(toggle, "text", text);
            // A click on the toggle's button reaches HandleClick through a persistent listener.
            toggle.GetComponent<JalveVioButton>().onClick.AddPersistentListener(toggle, "HandleClick");
            group.toggles.Add(toggle);
            labels.Add(text.GetComponent<TextMeshProUGUI>());
        }
        List<int> changes = new List<int>();
        group.onChangeEvent.AddListener(changes.Add);

        group.SetSelectedToggle(0, false, true);
        // SetSelectedToggle before Configure only warns.
        Assert.Contains("Attempint to set toggle on an unconfigured toggle group", warnings);
        groupObject.SetActive(true);
        group.Configure(false, 1);
        group.Configure(false, 2);
        // After both Configure calls toggle 1 is the one labelled on; the second call, with 2,
        // does not move the selection.
        Assert.Equal(new[] { "off", "on", "off" }, labels.ConvertAll(l => l.text));
        // The starting toggle is the selected one: clicking it changes nothing.
        Assert.Same(group.toggles[1], group.SelectedToggle);
        SceneBuilder.Click(new Vector2(600, 500));
        // changes is first read after this click and holds one entry, 0.
        Assert.Equal(new[] { 0 }, changes);
        Host.RunFor(0.8f);

        SceneBuilder.Click(new Vector2(900, 500));
        Assert.Equal(new[] { 0, 2 }, changes);
        Assert.Same(group.toggles[2], group.SelectedToggle);
        // Selecting toggle 2 moves the on label to it and clears the previous toggle's On bool.
        Assert.Equal(new[] { "off", "off", "on" }, labels.ConvertAll(l => l.text));
        Assert.True(group.toggles[2].GetComponent<Animator>().GetBool("On"));
        Assert.False(group.toggles[1].GetComponent<Animator>().GetBool("On"));

        group.SetSelectedToggle(1, false, false);
        group.SetSelectedToggle(1, false, true);
        // Neither call adds to changes, though the labels move back to toggle 1.
        Assert.Equal(new[] { 0, 2 }, changes);
        Assert.Equal(new[] { "off", "on", "off" }, labels.ConvertAll(l => l.text));
        group.SetSelectedToggle(3, false, true);
        // Index 3 equals the toggle count, one past the last valid index, and only logs a warning.
        Assert.Contains("Index for toggle group too high", warnings);
    }

    [Fact]
    public void TextNumberTweenerCountsThroughTheFormat()
    {
        Host.Reset();
        TextMeshProUGUI text = new GameObject("Score", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        int completed = 0;
        // Counts 10 to 110 over 1 s after a 0.5 s delay, writing each value through the format
        // string.
        TextNumberTweener.TweenText(text, "Score: {0}", 10, 110, 1f, 0.5f, () => completed++, Ease.Linear);
        Host.RunFor(0.4f);
        // At 0.4 s the delay has not ended, so nothing has been written yet.
        Assert.Equal("", text.text);
        Host.RunFor(0.6f);
        // At 1.0 s the tween is halfway: linear ease gives 10 + 100 × 0.5 = 60.
        Assert.Equal("Score: 60", text.text);
        // A second TweenText on this text object throws ArgumentException while the first keeps
        // running.
        Assert.Throws<System.ArgumentException>(() => TextNumberTweener.TweenText(text, "{0}", 0, 1, 1f, 0f, null));
        Host.RunFor(0.6f);
        Assert.Equal("Score: 110", text.text);
        // At 1.6 s the tween is done, shows the end value, and has called onComplete once.
        Assert.Equal(1, completed);
    }
}
