using System;
using JalveVio.Core.Events;
using JalveVio.Core.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads a scene with a modal menu shown at launch over the veil, lets it fade in, then clicks its
/// close button.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Reset();
        Canvas canvas = SceneBuilder.CreateCanvas();
        SceneBuilder.Create("EventsManager", canvas.transform, typeof(EventsManager), typeof(EventPrinter));
        SceneBuilder.Create("MenuStatusHelper", canvas.transform, typeof(MenuStatusHelper));

        GameObject templates = new GameObject("Templates");
        templates.SetActive(false);
        UIMenu_Veil veilTemplate = SceneBuilder.CreateFadingMenu<UIMenu_Veil>("Veil", templates.transform, 0.3f);
        Host.SetField(veilTemplate, "tweenAlpha", veilTemplate.GetComponent<JalveVio.Core.CoreAnimation.DirtyCoreTweenAlpha>());
        Host.SetField(veilTemplate, "canvasGroup", veilTemplate.GetComponent<CanvasGroup>());
        BaseMenu menuTemplate = SceneBuilder.CreateFadingMenu<BaseMenu>("Menu", templates.transform, 0.3f);

        SceneBuilder.CreateSpawner<UIMenuSpawner_Veil>("VeilSpawner", canvas.transform, veilTemplate, false, false);
        BaseMenuSpawner menuSpawner = SceneBuilder.CreateSpawner<BaseMenuSpawner>("MenuSpawner", canvas.transform, menuTemplate, true, true);

        // The close button of the menu calls its spawner's Hide, wired as a scene wires it.
        Button closeButton = SceneBuilder.Create("CloseButton", menuTemplate.transform, new Rect(960, 200, 200, 80), typeof(Image)).AddComponent<Button>();
        closeButton.onClick.AddPersistentListener(menuSpawner, "Hide", true);

        canvas.gameObject.SetActive(true);
        Host.RunFor(1f);
        PrintMenu(menuSpawner);

        Console.WriteLine("clicking the close button");
        SceneBuilder.Click(new Vector2(960, 200));
        PrintMenu(menuSpawner);
        Host.RunFor(1f);
        PrintMenu(menuSpawner);
    }

    static void PrintMenu(BaseMenuSpawner menuSpawner)
    {
        UIMenuSpawner_Veil veilSpawner = UnityEngine.Object.FindObjectOfType<UIMenuSpawner_Veil>();
        Console.WriteLine("menu shown: " + MenuStatusHelper.Instance.MenuIsShown<BaseMenuSpawner>() + ", menu alpha: " + Alpha(menuSpawner) + ", veil alpha: " + Alpha(veilSpawner));
    }

    static string Alpha(BaseMenuSpawner spawner)
    {
        CanvasGroup group = spawner.GetComponentInChildren<CanvasGroup>();
        return group == null ? "none" : group.alpha.ToString("0.00");
    }
}
