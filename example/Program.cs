/*
 * Runs two scripted demos one after the other and prints what each does to the console. The first
 * builds a menu spawner and a veil spawner, lets a second of frames pass, clicks the close button
 * of the spawned menu, and prints the menu status and both alphas before and after. The second
 * fills a tree view and replays clicks, modifier clicks, an expand and two drags, printing the
 * visible rows after each. Each demo calls Host.Reset and builds its objects through SceneBuilder
 * under a canvas created inactive, and activating that canvas is what wakes them. Step and WithKey
 * wrap an action with printing or a held key, and PrintMenu and Alpha read the printed values.
 */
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
        MenuDemo();
        TreeDemo();
    }

    static void MenuDemo()
    {
        Host.Reset();
        Canvas canvas = SceneBuilder.CreateCanvas();
        // EventPrinter's Awake registers through EventsManager.Instance, so the printer shares the
        // manager's object and is added after it in the same call.
        SceneBuilder.Create("EventsManager", canvas.transform, typeof(EventsManager), typeof(EventPrinter));
        SceneBuilder.Create("MenuStatusHelper", canvas.transform, typeof(MenuStatusHelper));

        GameObject templates = new GameObject("Templates");
        // Objects under an inactive parent get no Awake, so the templates themselves never run as
        // menus and only the copies a spawner makes do.
        templates.SetActive(false);
        UIMenu_Veil veilTemplate = SceneBuilder.CreateFadingMenu<UIMenu_Veil>("Veil", templates.transform, 0.3f);
        // CreateFadingMenu sets only the transition on the menu component, so the veil's own
        // tweenAlpha and canvasGroup fields are pointed here at the components CreateFadingMenu
        // already added.
        Host.SetField(veilTemplate, "tweenAlpha", veilTemplate.GetComponent<JalveVio.Core.CoreAnimation.DirtyCoreTweenAlpha>());
        Host.SetField(veilTemplate, "canvasGroup", veilTemplate.GetComponent<CanvasGroup>());
        BaseMenu menuTemplate = SceneBuilder.CreateFadingMenu<BaseMenu>("Menu", templates.transform, 0.3f);

        // The last two arguments are isModal and showAtLaunch: the veil spawner is neither and the
        // menu spawner is both, so only the menu is requested at launch. The veil spawner is not
        // kept and is found again by PrintMenu.
        SceneBuilder.CreateSpawner<UIMenuSpawner_Veil>("VeilSpawner", canvas.transform, veilTemplate, false, false);
        BaseMenuSpawner menuSpawner = SceneBuilder.CreateSpawner<BaseMenuSpawner>("MenuSpawner", canvas.transform, menuTemplate, true, true);

        // The close button of the menu calls its spawner's Hide, wired as a scene wires it.
        Button closeButton = SceneBuilder.Create("CloseButton", menuTemplate.transform, new Rect(960, 200, 200, 80), typeof(Image)).AddComponent<Button>();
        // The button is made on the template, so a menu spawned from that template carries it,
        // with Hide on menuSpawner as its listener.
        closeButton.onClick.AddPersistentListener(menuSpawner, "Hide", true);

        // Activating the canvas is the moment every component built above first wakes.
        canvas.gameObject.SetActive(true);
        // One second is well over the 0.3 second fades given to both templates, so the first print
        // comes after the fade-in has had time to end.
        Host.RunFor(1f);
        PrintMenu(menuSpawner);

        Console.WriteLine("clicking the close button");
        // (960, 200) is the centre of the 200 x 80 CloseButton rect, so the press and release land
        // on the button.
        SceneBuilder.Click(new Vector2(960, 200));
        // Printed before any time passes, so it shows the state at the start of the fade-out, and
        // the next second lets the 0.3 second reverse fade run out.
        PrintMenu(menuSpawner);
        Host.RunFor(1f);
        PrintMenu(menuSpawner);
    }

    /// <summary>
    /// Fills a tree view and plays a user: clicks, Shift and Ctrl clicks, expanding a parent,
    /// dragging the selection into a parent and between rows, and a click on empty space.
    /// </summary>
    static void TreeDemo()
    {
        Console.WriteLine();
        Console.WriteLine("tree view");
        Host.Reset();
        Canvas canvas = SceneBuilder.CreateCanvas();
        TonicTreeView tree = TreeScene.Build(canvas);
        canvas.gameObject.SetActive(true);
        // The first argument is the new selection and the second the old one, so the print reads
        // old -> new.
        tree.onSelectionChanged = (selected, old) => Console.WriteLine("  selection changed: " + TreeScene.Names(old) + " -> " + TreeScene.Names(selected));
        tree.onHierarchyChanged = changes =>
        {
            foreach (TonicTreeView.TreeViewHierarchyChange change in changes)
            {
                // A null parent stands for the top level of the tree.
                Console.WriteLine("  moved " + change.item.data + " from " + (change.oldParent == null ? "top" : change.oldParent.data.ToString()) + " #" + change.oldIndex + " to " + (change.newParent == null ? "top" : change.newParent.data.ToString()) + " #" + change.newIndex);
            }
        };
        // Only Fruits and Vegetables can be parents, so they get the expandable row. A parent is
        // passed as a fresh ExampleItem, and ExampleItem.IsEquivilent matches on name alone, so
        // that copy is equivalent to the item added before it.
        tree.AddItem(new ExampleItem("Fruits", true), null);
        tree.AddItem(new ExampleItem("Apple"), new ExampleItem("Fruits"));
        tree.AddItem(new ExampleItem("Banana"), new ExampleItem("Fruits"));
        tree.AddItem(new ExampleItem("Vegetables", true), null);
        tree.AddItem(new ExampleItem("Carrot"), new ExampleItem("Vegetables"));
        foreach (string name in new[] { "Bread", "Cheese", "Milk" })
        {
            tree.AddItem(new ExampleItem(name), null);
        }
        Host.Frame();
        Console.WriteLine(TreeScene.Describe(tree));

        Step(tree, "click Bread", () => SceneBuilder.Click(TreeScene.Point(TreeScene.Item(tree, "Bread"))));
        Step(tree, "shift-click Milk", () => WithKey(KeyCode.LeftShift, () => SceneBuilder.Click(TreeScene.Point(TreeScene.Item(tree, "Milk")))));
        Step(tree, "ctrl-click Cheese", () => WithKey(KeyCode.LeftControl, () => SceneBuilder.Click(TreeScene.Point(TreeScene.Item(tree, "Cheese")))));
        Step(tree, "expand Fruits", () => SceneBuilder.Click(TreeScene.ExpandButton(TreeScene.Item(tree, "Fruits"))));
        // Press on Bread, pass through (250, 700), release on the middle of the Vegetables row.
        // The step name takes the selection left by the clicks before it to be Bread and Milk.
        Step(tree, "drag Bread and Milk into Vegetables", () => SceneBuilder.Drag(TreeScene.Point(TreeScene.Item(tree, "Bread")), new Vector2(250, 700), TreeScene.Point(TreeScene.Item(tree, "Vegetables"))));
        // A fraction of 0.2 from the top aims near the upper edge of the Apple row, not its
        // middle, to drop above it.
        Step(tree, "drag Cheese above Apple", () => SceneBuilder.Drag(TreeScene.Point(TreeScene.Item(tree, "Cheese")), new Vector2(250, 700), TreeScene.Point(TreeScene.Item(tree, "Apple"), 0.2f)));
        // The viewport spans y 100 to 1000. Even ten rows reach down only to 1000 - 10 - 300 =
        // 690, so y 300 is inside the viewport but below every row.
        Step(tree, "click empty space", () => SceneBuilder.Click(new Vector2(300, 300)));
    }

    static void Step(TonicTreeView tree, string name, Action action)
    {
        Console.WriteLine(name);
        action();
        // Describe runs after the action, so the printed rows are the state left by that step.
        Console.WriteLine("  " + TreeScene.Describe(tree));
    }

    static void WithKey(KeyCode key, Action action)
    {
        // The key is down only while the action runs, so just the clicks inside it see Shift or
        // Ctrl.
        Input.SetKey(key, true);
        action();
        Input.SetKey(key, false);
    }

    static void PrintMenu(BaseMenuSpawner menuSpawner)
    {
        UIMenuSpawner_Veil veilSpawner = UnityEngine.Object.FindObjectOfType<UIMenuSpawner_Veil>();
        Console.WriteLine("menu shown: " + MenuStatusHelper.Instance.MenuIsShown<BaseMenuSpawner>() + ", menu alpha: " + Alpha(menuSpawner) + ", veil alpha: " + Alpha(veilSpawner));
    }

    static string Alpha(BaseMenuSpawner spawner)
    {
        // By default GetComponentInChildren skips inactive objects, so with no active CanvasGroup
        // under the spawner the print says none instead of an alpha.
        CanvasGroup group = spawner.GetComponentInChildren<CanvasGroup>();
        return group == null ? "none" : group.alpha.ToString("0.00");
    }
}
