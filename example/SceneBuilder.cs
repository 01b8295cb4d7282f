using System;
using JalveVio.Core.CoreAnimation;
using JalveVio.Core.Events;
using JalveVio.Core.Transitionable;
using JalveVio.Core.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds objects as a scene file holds them, and plays the user with the stand-in mouse.
/// </summary>
public static class SceneBuilder
{
    /// <summary>A root overlay canvas with an event system, built inactive: activate it to load the scene.</summary>
    public static Canvas CreateCanvas()
    {
        GameObject canvasObject = new GameObject("Canvas", typeof(RectTransform));
        canvasObject.SetActive(false);
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvasObject.AddComponent<GraphicRaycaster>();
        GameObject eventSystem = Create("EventSystem", canvas.transform, typeof(EventSystem));
        Host.SetField(eventSystem.AddComponent<PointerStatusStandaloneInputModule>(), "preRegisterCanvases", new System.Collections.Generic.List<Canvas> { canvas });
        return canvas;
    }

    /// <summary>A UI object stretched over its parent.</summary>
    public static GameObject Create(string name, Transform parent, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, typeof(RectTransform));
        gameObject.transform.SetParent(parent, false);
        RectTransform rect = (RectTransform)gameObject.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        foreach (Type type in components)
        {
            gameObject.AddComponent(type);
        }
        return gameObject;
    }

    /// <summary>A UI object of a fixed size, its centre at (x, y) from the parent's lower-left corner.</summary>
    public static GameObject Create(string name, Transform parent, Rect area, params Type[] components)
    {
        GameObject gameObject = Create(name, parent, components);
        RectTransform rect = (RectTransform)gameObject.transform;
        rect.anchorMin = rect.anchorMax = Vector2.zero;
        rect.sizeDelta = area.size;
        rect.anchoredPosition = new Vector2(area.x, area.y);
        return gameObject;
    }

    /// <summary>A menu that fades in through a TweenedTransitionableObject with a DirtyCoreTweenAlpha.</summary>
    public static T CreateFadingMenu<T>(string name, Transform parent, float duration) where T : BaseMenu
    {
        GameObject menu = Create(name, parent, typeof(Image), typeof(CanvasGroup));
        DirtyCoreTweenAlpha alpha = menu.AddComponent<DirtyCoreTweenAlpha>();
        Host.SetField(alpha, "canvasGroup", menu.GetComponent<CanvasGroup>());
        Host.SetField(alpha, "duration", duration);
        TweenedTransitionableObject transition = menu.AddComponent<TweenedTransitionableObject>();
        Host.SetField(transition, "introTweeners", new DirtyCoreTweener[] { alpha });
        Host.SetField(transition, "outroIsReverseIntro", true);
        T baseMenu = menu.AddComponent<T>();
        Host.SetField(baseMenu, "transition", transition);
        return baseMenu;
    }

    public static T CreateSpawner<T>(string name, Transform parent, BaseMenu template, bool isModal, bool showAtLaunch) where T : BaseMenuSpawner
    {
        T spawner = Create(name, parent).AddComponent<T>();
        spawner.isModal = isModal;
        Host.SetField(spawner, "showAtLaunch", showAtLaunch);
        Host.SetField(spawner, "menuTemplate", template);
        return spawner;
    }

    /// <summary>Moves the mouse there and runs a frame.</summary>
    public static void MoveMouse(Vector2 position)
    {
        Input.mousePosition = position;
        Host.Frame();
    }

    /// <summary>Presses on one point, moves through the others and releases on the last, a frame each.</summary>
    public static void Drag(Vector2 from, params Vector2[] path)
    {
        SceneBuilder.MoveMouse(from);
        Input.SetMouseButton(0, true);
        Host.Frame();
        foreach (Vector2 point in path) { SceneBuilder.MoveMouse(point); }
        Input.SetMouseButton(0, false);
        Host.Frame();
    }

    /// <summary>Presses and releases the left mouse button there, a frame each.</summary>
    public static void Click(Vector2 position)
    {
        MoveMouse(position);
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        Host.Frame();
    }
}

/// <summary>
/// Prints each event EventsManager sends, as it is sent.
/// </summary>
public class EventPrinter : MonoBehaviour, IEventResponder
{
    void Awake()
    {
        EventsManager.Instance.RegisterResponder(this, true);
    }

    public void HandleEvent(BaseEvent baseEvent)
    {
        Console.WriteLine("frame " + Time.frameCount + ": " + baseEvent.GetType().Name);
    }
}
