/*
 * Drives tweened and animated transitionable objects through Show, Hide and TransitionTo, both
 * timed and instant, and checks the alpha, the active state and the callbacks. Every callback
 * passed in is Count, which increments the shared calls counter, so the assertions read running
 * totals across a whole test. BuildTweened resets the host and builds a CanvasGroup before any
 * Tweener is made, because each tweener stores that group. Time is advanced with Host.RunFor, and
 * each check sits just before or just after a 0.5 s duration ends.
 */
using System.Collections.Generic;
using JalveVio.Core.CoreAnimation;
using JalveVio.Core.Transitionable;
using UnityEngine;
using Xunit;

public class TransitionTests
{
    /// <summary>
    /// Assigned in BuildTweened before any Tweener call, because each tweener copies this group
    /// into its own setting.
    /// </summary>
    CanvasGroup group;
    int calls;
    /// <summary>
    /// Each read returns a new delegate, but they all increment the same calls field.
    /// </summary>
    System.Action Count { get { return () => calls++; } }

    DirtyCoreTweenAlpha Tweener(GameObject gameObject, float from, float to, float duration)
    {
        // The tweener drives the shared group's alpha. endAlpha is set directly, and the other
        // settings are set by name.
        DirtyCoreTweenAlpha alpha = gameObject.AddComponent<DirtyCoreTweenAlpha>();
        Host.SetField(alpha, "canvasGroup", group);
        Host.SetField(alpha, "startAlpha", from);
        alpha.endAlpha = to;
        Host.SetField(alpha, "duration", duration);
        return alpha;
    }

    /// <summary>An intro fading in, an outro fading out and a "Pulse" event, each 0.5 s.</summary>
    TweenedTransitionableObject BuildTweened(bool outroIsReverseIntro)
    {
        Host.Reset();
        GameObject gameObject = new GameObject("Panel");
        group = gameObject.AddComponent<CanvasGroup>();
        TweenedTransitionableObject transition = gameObject.AddComponent<TweenedTransitionableObject>();
        Host.SetField(transition, "introTweeners", new DirtyCoreTweener[] { Tweener(gameObject, 0, 1, 0.5f) });
        Host.SetField(transition, "outroTweeners", new DirtyCoreTweener[] { Tweener(gameObject, 1, 0, 0.5f) });
        Host.SetField(transition, "outroIsReverseIntro", outroIsReverseIntro);
        Host.SetField(transition, "otherEventNames", new List<string> { "Pulse" });
        // The "Pulse" tweener takes the alpha from 1 to 0.5. As the first wrapper, it pairs with
        // "Pulse", the first event name.
        TweenedTransitionableObject.TweenerListWrapper pulse = new TweenedTransitionableObject.TweenerListWrapper { tweeners = new List<DirtyCoreTweener> { Tweener(gameObject, 1, 0.5f, 0.5f) } };
        Host.SetField(transition, "eventTweeners", new List<TweenedTransitionableObject.TweenerListWrapper> { pulse });
        // Building the object resets the counter, so each test starts counting from zero.
        calls = 0;
        return transition;
    }

    [Fact]
    public void TweenedShowHideAndTransitionPlayTheirTweeners()
    {
        TweenedTransitionableObject transition = BuildTweened(false);
        // A second intro and event tweener: each callback still runs once.
        Host.SetField(transition, "introTweeners", new DirtyCoreTweener[] { Host.GetField<DirtyCoreTweener[]>(transition, "introTweeners")[0], Tweener(transition.gameObject, 0, 1, 0.5f) });
        Host.GetField<List<TweenedTransitionableObject.TweenerListWrapper>>(transition, "eventTweeners")[0].tweeners.Add(Tweener(transition.gameObject, 1, 0.5f, 0.5f));
        group.alpha = 0.7f;
        transition.Show(true, Count);
        Host.RunFor(0.25f);
        // A quarter second into the 0.5 s intro, the alpha is partway and no callback has run.
        Assert.InRange(group.alpha, 0.05f, 0.95f);
        Assert.Equal(0, calls);
        Host.RunFor(0.3f);
        Assert.Equal(1f, group.alpha);
        // Once the intro ends, the alpha is 1, and the callback has run once, not once per intro
        // tweener.
        Assert.Equal(1, calls);
        Assert.True(transition.IsShown());

        transition.TransitionTo("Pulse", true, Count);
        transition.TransitionTo("Unknown", true, Count);
        Host.RunFor(0.6f);
        // "Pulse" leaves the alpha at 0.5 and adds one call, while the unknown name adds none.
        Assert.Equal(0.5f, group.alpha);
        Assert.Equal(2, calls);

        transition.Hide(true, Count);
        // IsShown turns false as soon as Hide is called, before the outro plays.
        Assert.False(transition.IsShown());
        Host.RunFor(0.25f);
        // Midway through the outro, the object stays active; it is deactivated and the callback
        // runs only when the outro ends.
        Assert.True(transition.gameObject.activeSelf);
        Host.RunFor(0.3f);
        Assert.Equal(0f, group.alpha);
        Assert.False(transition.gameObject.activeSelf);
        Assert.Equal(3, calls);

        // A second hide plays the outro again from its start.
        transition.Show(false);
        transition.Hide(true, Count);
        Host.RunFor(0.25f);
        Assert.InRange(group.alpha, 0.05f, 0.95f);
        Host.RunFor(0.3f);
        Assert.Equal(0f, group.alpha);
        Assert.Equal(4, calls);
    }

    [Fact]
    public void TweenedReversedIntroOutroIndexAndInstantPaths()
    {
        TweenedTransitionableObject transition = BuildTweened(true);
        transition.Show(false, Count);
        Assert.Equal(1f, group.alpha);
        // An instant show sets the final alpha and runs the callback straight away.
        Assert.Equal(1, calls);

        // The intro played backwards is the outro.
        transition.Hide(true, Count);
        Host.RunFor(0.25f);
        Assert.InRange(group.alpha, 0.05f, 0.95f);
        Host.RunFor(0.3f);
        Assert.Equal(0f, group.alpha);
        Assert.False(transition.gameObject.activeSelf);
        Assert.Equal(2, calls);

        // A callback that shows the object again leaves it active.
        transition.Show(false);
        transition.Hide(true, () => transition.Show(false));
        Host.RunFor(0.6f);
        // The object is deactivated at the end of the outro before the callback runs, and the
        // callback's Show leaves it active.
        Assert.True(transition.gameObject.activeSelf);

        // IgnoreNextSetInactive keeps the object active once.
        transition.Show(false);
        transition.IgnoreNextSetInactive();
        transition.Hide(false, Count);
        Assert.True(transition.gameObject.activeSelf);
        // The instant hide still sets the alpha to 0; only the deactivation is skipped.
        Assert.Equal(0f, group.alpha);
        // The skip applies once, so the next hide deactivates the object.
        transition.Hide(false);
        Assert.False(transition.gameObject.activeSelf);

        // With outroOnCompleteIndex past the tweeners nothing completes the hide.
        Host.SetField(transition, "outroOnCompleteIndex", 3);
        transition.Show(false);
        transition.Hide(true, Count);
        Host.RunFor(0.6f);
        Assert.Equal(0f, group.alpha);
        Assert.True(transition.gameObject.activeSelf);
        // The count stays at 3, because the callback from the timed hide never runs, even though
        // the alpha reaches 0.
        Assert.Equal(3, calls);

        transition.TransitionTo("Pulse", false, Count);
        Assert.Equal(0.5f, group.alpha);
        // An instant "Pulse" sets 0.5 and runs its callback at once.
        Assert.Equal(4, calls);
    }

    [Fact]
    public void TweenedShowDuringHideKillsTheOutroAndWarns()
    {
        TweenedTransitionableObject transition = BuildTweened(false);
        List<string> warnings = new List<string>();
        // Only warnings are recorded. logMessageReceived is a static event, so the handler is
        // removed in the finally block to keep it from outliving this test.
        Application.LogCallback log = (message, stack, type) => { if (type == LogType.Warning) { warnings.Add(message); } };
        Application.logMessageReceived += log;
        try
        {
            // This flag on the outro tweener is what produces the warning when the outro is cut
            // short.
            Host.GetField<DirtyCoreTweener[]>(transition, "outroTweeners")[0].warnOnOverlap = true;
            transition.Show(false);
            transition.Hide(true, Count);
            Host.RunFor(0.2f);
            // The show comes 0.2 s into the 0.5 s outro.
            transition.Show(true, Count);
            Assert.Single(warnings);
            Assert.StartsWith("Attempting to show Panel", warnings[0]);
            // The outro was completed by the kill, then the intro starts from the beginning.
            Assert.Equal(1, calls);
            Assert.True(transition.gameObject.activeSelf);
            Host.RunFor(0.6f);
            Assert.Equal(1f, group.alpha);
            // The full intro then runs, and its callback brings the count to 2.
            Assert.Equal(2, calls);
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
    }

    [Fact]
    public void AnimatedTransitionRunsCallbacksWhenClipsEnd()
    {
        Host.Reset();
        GameObject gameObject = new GameObject("Animated");
        AnimatedTransitionableObject transition = gameObject.AddComponent<AnimatedTransitionableObject>();
        // The Animation is read from the same object after the transitionable is added, and the
        // test relies on it already being there.
        Animation animation = gameObject.GetComponent<Animation>();
        // The clip lengths set the timing checked below: 0.5 s for the intro and outro, 0.3 s for
        // Jump and 0.2 s for Bounce.
        AnimationClip intro = new AnimationClip { length = 0.5f }, outro = new AnimationClip { length = 0.5f }, jump = new AnimationClip { length = 0.3f }, bounce = new AnimationClip { length = 0.2f };
        animation.AddClip(intro, "Intro");
        animation.AddClip(outro, "Outro");
        animation.AddClip(jump, "Jump");
        animation.AddClip(bounce, "Bounce");
        Host.SetField(transition, "animationPlayer", animation);
        Host.SetField(transition, "introAnimation", intro);
        Host.SetField(transition, "outroAnimation", outro);
        Host.SetField(transition, "otherStateNames", new List<string> { "Jump" });
        // Names and clips pair by index, so "Jump" plays the jump clip.
        Host.SetField(transition, "otherStateClips", new List<AnimationClip> { jump });
        gameObject.SetActive(false);
        calls = 0;

        transition.Show(true, Count);
        Assert.True(animation.IsPlaying("Intro"));
        Host.RunFor(0.3f);
        Assert.Equal(0, calls);
        Host.RunFor(0.3f);
        // The 0.5 s intro ends between 0.3 s and 0.6 s, and its callback runs only then.
        Assert.Equal(1, calls);

        // A state's callback runs once, when its clip ends.
        transition.TransitionTo("Jump", true, Count);
        Host.RunFor(0.4f);
        // The 0.3 s Jump clip is done within 0.4 s.
        Assert.Equal(2, calls);
        transition.TransitionTo("Jump", true, Count);
        Host.RunFor(0.4f);
        Assert.Equal(3, calls);
        // Asked again while it plays, the clip restarts and both callbacks run at its end; an
        // unknown state is ignored.
        transition.TransitionTo("Jump", true, Count);
        Host.RunFor(0.2f);
        transition.TransitionTo("Jump", true, Count);
        transition.TransitionTo("Unknown", true, Count);
        Host.RunFor(0.2f);
        // At 0.4 s, the restarted clip is only 0.2 s in, short of its 0.3 s, so neither callback
        // has run.
        Assert.Equal(3, calls);
        Host.RunFor(0.2f);
        // The restart ends 0.3 s after it began, within this 0.2 s, and both pending callbacks
        // run, bringing the count to 5.
        Assert.Equal(5, calls);

        transition.Hide(true, Count);
        Host.RunFor(0.3f);
        // Midway through the 0.5 s outro, the object is still active.
        Assert.True(gameObject.activeSelf);
        Host.RunFor(0.3f);
        Assert.False(gameObject.activeSelf);
        Assert.Equal(6, calls);

        transition.Show(false, Count);
        // The instant show and hide each run their callback at once.
        Assert.Equal(7, calls);
        transition.Hide(false, Count);
        Assert.False(gameObject.activeSelf);
        Assert.Equal(8, calls);

        transition.SetIntroClip(bounce);
        transition.SetOutroClip(jump);
        transition.Show(true);
        Assert.True(animation.IsPlaying("Bounce"));
        // The 0.2 s Bounce intro is finished by 0.3 s, so the hide starts fresh with Jump as its
        // outro.
        Host.RunFor(0.3f);
        transition.Hide(true);
        Assert.True(animation.IsPlaying("Jump"));
        Host.RunFor(0.4f);
        Assert.False(gameObject.activeSelf);

        // With no clip an animated show or hide completes at once.
        transition.SetIntroClip(null);
        transition.SetOutroClip(null);
        transition.Show(true, Count);
        transition.Hide(true, Count);
        // The show and hide each add one call, bringing the total to 10.
        Assert.Equal(10, calls);
    }
}
