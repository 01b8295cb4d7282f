/*
 * Tests menu spawners, MenuStatusHelper and the veil drawn behind modal menus. BuildScene puts an
 * EventsManager and a MenuStatusHelper on a fresh canvas. It keeps menu templates under an
 * inactive holder so they stay inert until a spawner clones them. Load activates the canvas,
 * registers the recorder and runs one frame so the start events go out. Fading menus expose a
 * CanvasGroup, which Alpha reads to follow fade progress.
 */
using System.Collections.Generic;
using JalveVio.Core.CoreAnimation;
using JalveVio.Core.Events;
using JalveVio.Core.Transitionable;
using JalveVio.Core.UI;
using UnityEngine;
using Xunit;

public class MenuTests
{
    public class DimMenu : BaseMenu
    {
        /// <summary>
        /// Gives the veil a target alpha of 0.5 whenever this menu is on top.
        /// </summary>
        public override float? GetOverrideVeilAlpha() { return 0.5f; }
    }

    class Recorder : IEventResponder
    {
        public List<string> names = new List<string>();
        public void HandleEvent(BaseEvent baseEvent) { names.Add(baseEvent.GetType().Name); }
    }

    Canvas canvas;
    Transform templates;
    Recorder recorder = new Recorder();

    void BuildScene()
    {
        Host.Reset();
        canvas = SceneBuilder.CreateCanvas();
        SceneBuilder.Create("EventsManager", canvas.transform, typeof(EventsManager));
        SceneBuilder.Create("MenuStatusHelper", canvas.transform, typeof(MenuStatusHelper));
        GameObject holder = new GameObject("Templates");
        holder.SetActive(false);
        templates = holder.transform;
    }

    void Load()
    {
        canvas.gameObject.SetActive(true);
        EventsManager.Instance.RegisterResponder(recorder, true);
        Host.Frame();
    }

    static float Alpha(BaseMenu menu) { return menu.GetComponent<CanvasGroup>().alpha; }

    [Fact]
    public void SpawnerShowsAtLaunchKeepsOneCloneAndShowsAgainAfterAHide()
    {
        BuildScene();
        BaseMenu template = SceneBuilder.CreateFadingMenu<BaseMenu>("Menu", templates, 0.5f);
        BaseMenuSpawner spawner = SceneBuilder.CreateSpawner<BaseMenuSpawner>("Spawner", canvas.transform, template, false, true);
        GameObject handPlaced = SceneBuilder.Create("HandPlaced", spawner.transform);
        BaseMenuSpawner plainSpawner = SceneBuilder.CreateSpawner<BaseMenuSpawner>("Plain", canvas.transform, SceneBuilder.Create("PlainMenu", templates, typeof(BaseMenu)).GetComponent<BaseMenu>(), false, false);
        Load();

        // The child placed under the spawner by hand is destroyed on load.
        Assert.True(handPlaced == null);
        BaseMenu clone = spawner.GetClone();
        Assert.Same(spawner.transform, clone.transform.parent);
        Assert.Equal(1f, Alpha(clone));
        // The spawner built with true as its last argument is shown after Load with no Show call,
        // fully faded in and parented under the spawner.
        Assert.True(MenuStatusHelper.Instance.MenuIsShown<BaseMenuSpawner>());
        spawner.Show();
        Assert.Same(clone, spawner.GetClone());
        // Showing an already shown spawner keeps the same clone, and no second child appears.
        Assert.Equal(1, spawner.transform.childCount);

        // The hide plays the reversed intro, then the menu destroys itself.
        spawner.Hide();
        Assert.False(spawner.IsShown);
        // IsShown and the helper switch off as soon as the hide starts, before the fade ends.
        Assert.False(MenuStatusHelper.Instance.MenuIsShown<BaseMenuSpawner>());
        Host.RunFor(0.25f);
        // Partway through the 0.5 s reversed fade, alpha is between 0 and 1.
        Assert.True(clone != null && Alpha(clone) > 0f && Alpha(clone) < 1f);
        Host.RunFor(0.3f);
        Assert.True(clone == null);

        spawner.Show();
        BaseMenu first = spawner.GetClone();
        spawner.SetShowOnHideComplete();
        spawner.Hide();
        Host.RunFor(0.6f);
        Assert.True(first == null);
        Assert.True(spawner.IsShown);
        // Once the hide finishes, the spawner shows again with a new clone.
        Assert.NotSame(first, spawner.GetClone());

        // Without a transition a menu shows and hides at once.
        plainSpawner.Show();
        BaseMenu plain = plainSpawner.GetClone();
        Assert.True(plain.gameObject.activeInHierarchy);
        plainSpawner.Hide();
        // Object.Destroy takes effect at the end of a frame, so one frame runs before the clone
        // compares equal to null.
        Host.Frame();
        Assert.True(plain == null);
        // A show asked for on the hide's completion happens when that hide completes at once.
        plainSpawner.Show();
        plain = plainSpawner.GetClone();
        plainSpawner.SetShowOnHideComplete();
        plainSpawner.Hide();
        // With no transition the hide completes inside Hide, so the requested show has already
        // happened when Hide returns.
        Assert.True(plainSpawner.IsShown);
        Assert.NotSame(plain, plainSpawner.GetClone());
    }

    [Fact]
    public void VeilFollowsTheModalStack()
    {
        BuildScene();
        UIMenu_Veil veilTemplate = SceneBuilder.CreateFadingMenu<UIMenu_Veil>("Veil", templates, 0.2f);
        // The veil template's tween and canvas group are private fields, wired here by hand.
        Host.SetField(veilTemplate, "tweenAlpha", veilTemplate.GetComponent<DirtyCoreTweenAlpha>());
        Host.SetField(veilTemplate, "canvasGroup", veilTemplate.GetComponent<CanvasGroup>());
        UIMenuSpawner_Veil veil = SceneBuilder.CreateSpawner<UIMenuSpawner_Veil>("Veil", canvas.transform, veilTemplate, false, false);
        // The fourth argument is true for both modal spawners, and the first uses DimMenu's 0.5
        // veil alpha.
        BaseMenuSpawner first = SceneBuilder.CreateSpawner<BaseMenuSpawner>("First", canvas.transform, SceneBuilder.CreateFadingMenu<DimMenu>("Dim", templates, 0.2f), true, false);
        BaseMenuSpawner second = SceneBuilder.CreateSpawner<BaseMenuSpawner>("Second", canvas.transform, SceneBuilder.CreateFadingMenu<BaseMenu>("Menu", templates, 0.2f), true, false);
        Load();
        int startingIndex = veil.transform.GetSiblingIndex();

        // The first modal asks for a dimmer veil, which fades in to that alpha.
        first.Show();
        // The recorder registered after the veil, so the nested start reaches it first.
        Assert.Equal(new[] { "UIEvent_AppStart", "UIEvent_AppInitialConfig", "UIEvent_ModalStackStarted", "UIEvent_ModalSpawned" }, recorder.names);
        Assert.True(veil.IsShown);
        Host.RunFor(0.3f);
        // After 0.3 s, more than the 0.2 s fade, the veil sits at the 0.5 asked for by DimMenu.
        Assert.Equal(0.5f, Alpha(veil.GetClone()));

        // The second goes on top: the veil moves just behind it, at full alpha.
        second.Show();
        Assert.Equal(second.transform.GetSiblingIndex() - 1, veil.transform.GetSiblingIndex());
        Assert.True(first.transform.GetSiblingIndex() < veil.transform.GetSiblingIndex());
        Assert.Equal(1f, Alpha(veil.GetClone()));

        second.Hide();
        // Once the top modal hides, the veil goes back to its starting sibling index and stays
        // shown.
        Assert.Equal(startingIndex, veil.transform.GetSiblingIndex());
        Assert.True(veil.IsShown);
        first.Hide();
        Assert.False(veil.IsShown);
        // Hiding the last modal hides the veil, and UIEvent_ModalStackEnded is sent once.
        Assert.Single(recorder.names.FindAll(n => n == "UIEvent_ModalStackEnded"));

        // A modal without a transition, shown again as its hide completes, keeps the veil.
        BaseMenuSpawner plain = SceneBuilder.CreateSpawner<BaseMenuSpawner>("Plain", canvas.transform, SceneBuilder.Create("PlainMenu", templates, typeof(BaseMenu)).GetComponent<BaseMenu>(), true, false);
        plain.Show();
        plain.SetShowOnHideComplete();
        plain.Hide();
        Assert.True(plain.IsShown);
        // Hide and show complete at once, so the modal stack never empties and the veil stays
        // shown.
        Assert.True(veil.IsShown);
    }
}
