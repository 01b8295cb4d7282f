/*
 * Builds a tree view of grocery items through TreeScene and tests adding and removing items, click
 * selection with modifier keys, drag and drop, reparenting, expansion, and syncing with a
 * SelectionSet. Tree() lists the visible rows in order: one ">" per level of depth, "[+]" for a
 * collapsed parent, "[-]" for an expanded one and "*" for a selected row. Items are found by name,
 * and parents are passed as new ExampleItem values, so the tree matches items by equal data.
 * Selection changes, hierarchy moves, warnings and exceptions are recorded into lists for the
 * assertions.
 */
using System.Collections.Generic;
using System.Linq;
using JalveVio.Core.Events;
using JalveVio.Core.UI;
using UnityEngine;
using Xunit;

public class TreeViewTests
{
    TonicTreeView tree;
    /// <summary>
    /// xUnit creates a new instance for each test, so these lists start empty in every test.
    /// </summary>
    List<string> selectionEvents = new List<string>();
    List<string> moves = new List<string>();
    List<string> warnings = new List<string>();
    List<string> errors = new List<string>();

    /// <summary>Fruits (Apple, Banana), Vegetables (Carrot), Bread, Cheese, Milk; both parents collapsed.</summary>
    void Build(SelectionSet selectionSet = null)
    {
        // The host is reset before the canvas is built, so no scene from an earlier test remains.
        Host.Reset();
        Canvas canvas = SceneBuilder.CreateCanvas();
        // The EventsManager gives the last test an EventsManager.Instance to watch.
        SceneBuilder.Create("EventsManager", canvas.transform, typeof(EventsManager));
        tree = TreeScene.Build(canvas, selectionSet);
        canvas.gameObject.SetActive(true);
        tree.onSelectionChanged = (selected, old) => selectionEvents.Add(TreeScene.Names(selected));
        // Each move is recorded as "item: oldParent oldIndex -> newParent newIndex", with "top"
        // written for no parent.
        tree.onHierarchyChanged = changes => moves.AddRange(changes.Select(c => c.item.data + ": " + (c.oldParent == null ? "top" : c.oldParent.data.ToString()) + " " + c.oldIndex + " -> " + (c.newParent == null ? "top" : c.newParent.data.ToString()) + " " + c.newIndex));
        // Warnings and exceptions go to separate lists, so tests can check for a given warning and
        // for the absence of errors.
        Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Warning) { warnings.Add(message); } else if (type == LogType.Exception) { errors.Add(message); } };
        tree.AddItem(new ExampleItem("Fruits", true), null);
        tree.AddItem(new ExampleItem("Banana"), new ExampleItem("Fruits"));
        // Apple is inserted at index 0, ahead of Banana.
        tree.AddItem(new ExampleItem("Apple"), new ExampleItem("Fruits"), 0);
        tree.AddItem(new ExampleItem("Vegetables", true), null);
        tree.AddItem(new ExampleItem("Carrot"), new ExampleItem("Vegetables"));
        tree.AddItem(new ExampleItem("Cheese"), null);
        // Index 2 places Bread among the top-level items Fruits, Vegetables and Cheese, just
        // before Cheese. Milk is then appended last.
        tree.AddItem(new ExampleItem("Bread"), null, 2);
        tree.AddItem(new ExampleItem("Milk"), null);
        Host.Frame();
    }

    TonicTreeViewItem Item(string name) { return TreeScene.Item(tree, name); }
    /// <summary>
    /// fromTop is the fraction of the row's height, measured from its top, where the point falls.
    /// For example, 0.2 is near the top and 0.8 near the bottom.
    /// </summary>
    Vector2 Row(string name, float fromTop = 0.5f) { return TreeScene.Point(Item(name), fromTop); }
    string Tree() { return TreeScene.Describe(tree); }

    void Click(string name, KeyCode? key = null)
    {
        // The modifier key is held only during the click and released right after it.
        if (key != null) { Input.SetKey(key.Value, true); }
        SceneBuilder.Click(Row(name));
        if (key != null) { Input.SetKey(key.Value, false); }
    }

    [Fact]
    public void TreeViewAddsSelectsMovesAndRemovesItems()
    {
        Build();
        Assert.Equal("Fruits [+], Vegetables [+], Bread, Cheese, Milk", Tree());
        tree.AddItem(new ExampleItem("Orphan"), new ExampleItem("Nobody"));
        // Adding under an unknown parent logs this warning.
        Assert.Contains("no equivilent parent found to add as a child", warnings);
        Assert.Same(Item("Fruits"), tree.GetItemParent(Item("Banana")));
        // Banana is at sibling index 1 because Apple was inserted before it.
        Assert.Equal(1, tree.GetItemSiblingIndex(Item("Banana")));

        Click("Bread");
        Click("Milk", KeyCode.LeftControl);
        Assert.Equal(new[] { "[Bread]", "[Bread, Milk]" }, selectionEvents);
        SceneBuilder.Drag(Row("Bread"), new Vector2(250, 500), Row("Vegetables"));
        Assert.Equal("Fruits [+], Vegetables [-], >Carrot, >Bread*, >Milk*, Cheese", Tree());
        // Both selected rows move into Vegetables after Carrot, and Vegetables expands. Milk's old
        // index 4 counts from the tree before Bread left.
        Assert.Equal(new[] { "Bread: top 2 -> Vegetables 1", "Milk: top 4 -> Vegetables 2" }, moves);

        // A click on an empty area clears the selection.
        SceneBuilder.Click(new Vector2(300, 300));
        Assert.Empty(tree.selectedItems);
        // Removing Vegetables also removes its moved-in children, Bread and Milk.
        tree.RemoveItems(new List<ITreeViewItemData> { new ExampleItem("Vegetables") });
        Host.Frame();
        Assert.Equal("Fruits [+], Cheese", Tree());
        tree.ClearAllItems();
        Host.Frame();
        Assert.Empty(tree.GetAllItemsInOrderedList());
        // Clearing removes the items and also every row object under the layout group.
        Assert.Empty(tree.transform.GetComponentInChildren<UnityEngine.UI.VerticalLayoutGroup>().transform.Cast<Transform>());
    }

    [Fact]
    public void ClickSelectionRules()
    {
        Build();
        Click("Vegetables");
        Click("Cheese", KeyCode.LeftShift);
        // The range covers visible rows only: Carrot stays hidden and unselected.
        Assert.Equal("Fruits [+], Vegetables [+]*, Bread*, Cheese*, Milk", Tree());
        // The shift range selected Vegetables, Bread and Cheese.
        Assert.Equal(3, tree.selectedItems.Count);
        // Command toggles a row just as Control does, so Bread is deselected.
        Click("Bread", KeyCode.LeftCommand);
        Assert.Equal("Fruits [+], Vegetables [+]*, Bread, Cheese*, Milk", Tree());

        // A plain press inside a multi-selection waits for the release; a drag keeps the group.
        SceneBuilder.MoveMouse(Row("Cheese"));
        Input.SetMouseButton(0, true);
        Host.Frame();
        // While the button is still down, both selected rows stay selected.
        Assert.Equal(2, tree.selectedItems.Count);
        Input.SetMouseButton(0, false);
        Host.Frame();
        Assert.Equal("Fruits [+], Vegetables [+], Bread, Cheese*, Milk", Tree());

        // With the pivot hidden under a collapsed parent, shift-clicks range from the nearer end
        // of the visible selection.
        tree.ExpandItems(new List<TonicTreeViewItem> { Item("Carrot") });
        Host.Frame();
        Click("Bread");
        Click("Carrot", KeyCode.LeftControl);
        // Collapsing Vegetables hides Carrot while it stays selected as the pivot.
        tree.CollapseItems(new List<TonicTreeViewItem> { Item("Vegetables") });
        Host.Frame();
        Click("Bread", KeyCode.LeftShift);
        Click("Milk", KeyCode.LeftShift);
        Assert.Empty(errors);
        Assert.Equal("Fruits [+], Vegetables [+], Bread*, Cheese*, Milk*", Tree());
        // The shift range selected the visible rows from Bread to Milk, and the hidden Carrot kept
        // its selection.
        Assert.Contains(Item("Carrot"), tree.selectedItems);
        // With no pivot and only hidden rows selected, the range starts at the top.
        Click("Bread", KeyCode.LeftControl);
        Click("Cheese", KeyCode.LeftControl);
        // These Control-clicks deselect every visible row, leaving only the hidden Carrot
        // selected.
        Click("Milk", KeyCode.LeftControl);
        Click("Bread", KeyCode.LeftShift);
        Assert.Empty(errors);
        Assert.Equal("Fruits [+]*, Vegetables [+]*, Bread*, Cheese, Milk", Tree());

        tree.SetBlockMultiSelect(true);
        Click("Milk", KeyCode.LeftControl);
        // With multi-select blocked, Control-click acts as a plain click and selects only Milk.
        Assert.Equal("Fruits [+], Vegetables [+], Bread, Cheese, Milk*", Tree());
        tree.SetLocked(true);
        Click("Bread");
        // While the tree is locked, clicks change nothing.
        Assert.Equal("Fruits [+], Vegetables [+], Bread, Cheese, Milk*", Tree());
        tree.SetLocked(false);

        // Changes made in code raise no event.
        int events = selectionEvents.Count;
        tree.SetSelection(new List<TonicTreeViewItem> { Item("Bread") });
        tree.AddSelection(new List<TonicTreeViewItem> { Item("Cheese") });
        tree.RemoveSelection(new List<TonicTreeViewItem> { Item("Bread") });
        Assert.Equal("Fruits [+], Vegetables [+], Bread, Cheese*, Milk", Tree());
        tree.ClearSelection();
        Assert.Empty(tree.selectedItems);
        Assert.Equal(events, selectionEvents.Count);
    }

    [Fact]
    public void DragDropRules()
    {
        Build();
        tree.ExpandItems(new List<TonicTreeViewItem> { Item("Carrot") });
        Host.Frame();
        Assert.Equal("Fruits [+], Vegetables [-], >Carrot, Bread, Cheese, Milk", Tree());
        // Each drag passes through this point on its way to the drop target.
        Vector2 gap = new Vector2(250, 500);

        // A row without sibling hint images still takes a drop above it.
        Item("Bread").view.siblingAboveImage = Item("Bread").view.siblingBelowImage = null;
        // A drop 0.2 of the way down the Bread row lands above it, and one 0.8 of the way down
        // lands below it.
        SceneBuilder.Drag(Row("Milk"), gap, Row("Bread", 0.2f));
        Assert.Equal("Fruits [+], Vegetables [-], >Carrot, Milk*, Bread, Cheese", Tree());
        Assert.Empty(errors);
        SceneBuilder.Drag(Row("Milk"), gap, Row("Bread", 0.8f));
        Assert.Equal("Fruits [+], Vegetables [-], >Carrot, Bread, Milk*, Cheese", Tree());
        // Below an expanded parent means above its first child.
        SceneBuilder.Drag(Row("Milk"), gap, Row("Vegetables", 0.9f));
        Assert.Equal("Fruits [+], Vegetables [-], >Milk*, >Carrot, Bread, Cheese", Tree());
        // The top band above the first row, and the bottom band below the last.
        SceneBuilder.Drag(Row("Cheese"), gap, new Vector2(300, 995));
        Assert.Equal("Cheese*, Fruits [+], Vegetables [-], >Milk, >Carrot, Bread", Tree());
        SceneBuilder.Drag(Row("Cheese"), new Vector2(300, 300));
        Assert.Equal("Fruits [+], Vegetables [-], >Milk, >Carrot, Bread, Cheese*", Tree());
        // A parent never goes into its own subtree.
        SceneBuilder.Drag(Row("Vegetables"), gap, Row("Carrot", 0.8f));
        Assert.Equal("Fruits [+], Vegetables [-]*, >Milk, >Carrot, Bread, Cheese", Tree());

        int invalid = 0;
        tree.onInvalidDragStarted = () => invalid++;
        ((ExampleItem)Item("Bread").data).canReorder = false;
        SceneBuilder.Drag(Row("Bread"), gap, Row("Fruits"));
        Assert.Equal(1, invalid);
        tree.SetCanDrag(false);
        SceneBuilder.Drag(Row("Cheese"), gap, Row("Fruits"));
        // With dragging turned off, Cheese stays where it was.
        Assert.Equal("Fruits [+], Vegetables [-], >Milk, >Carrot, Bread, Cheese*", Tree());
        // Five moves were recorded: Milk above Bread, Milk below Bread, Milk into Vegetables,
        // Cheese to the top and Cheese to the bottom.
        Assert.Equal(5, moves.Count);
    }

    [Fact]
    public void HierarchyChangesAndExpansion()
    {
        Build();
        // Cheese moves from top-level index 3 to index 2 under Fruits, after Apple and Banana.
        tree.ReparentItem(Item("Cheese"), Item("Fruits"), true);
        tree.ChangeItemIndex(Item("Cheese"), 0, true);
        // Passing false raises no hierarchy event, and Fruits' move into Vegetables is absent from
        // the recorded list.
        tree.ReparentItem(Item("Fruits"), Item("Vegetables"), false);
        // Indices count siblings, not the rows of their subtrees.
        tree.ReparentItem(Item("Bread"), Item("Vegetables"), true);
        Assert.Equal(2, tree.GetItemSiblingIndex(Item("Bread")));
        tree.ChangeItemIndex(Item("Bread"), 0, true);
        // Back at the top level, Bread lands at index 2, after Vegetables and Milk.
        tree.ReparentItem(Item("Bread"), null, true);
        Assert.Equal(new[] { "Cheese: top 3 -> Fruits 2", "Cheese: Fruits 2 -> Fruits 0", "Bread: top 1 -> Vegetables 2", "Bread: Vegetables 2 -> Vegetables 0", "Bread: Vegetables 0 -> top 2" }, moves);

        tree.ExpandItems(new List<TonicTreeViewItem> { Item("Apple") });
        // Expanding Apple expands each of its ancestors, Fruits and Vegetables, so the row becomes
        // visible.
        Assert.Equal("Vegetables [-], >Carrot, >Fruits [-], >>Cheese, >>Apple, >>Banana, Milk, Bread", Tree());
        tree.CollapseItems(new List<TonicTreeViewItem> { Item("Vegetables") });
        // Collapsing Vegetables hides its whole subtree, including the expanded Fruits.
        Assert.Equal("Vegetables [+], Milk, Bread", Tree());
        Host.Frame();
        // Alt opens or closes the whole subtree.
        Input.SetKey(KeyCode.LeftAlt, true);
        SceneBuilder.Click(TreeScene.ExpandButton(Item("Vegetables")));
        // An Alt-click on Vegetables' expand button also expands the nested Fruits.
        Assert.True(((TonicTreeViewExpandableItemView)Item("Fruits").view).expanded);
        Host.Frame();
        SceneBuilder.Click(TreeScene.ExpandButton(Item("Vegetables")));
        Input.SetKey(KeyCode.LeftAlt, false);
        // A second Alt-click collapses Fruits along with Vegetables.
        Assert.False(((TonicTreeViewExpandableItemView)Item("Fruits").view).expanded);
        Host.Frame();
        SceneBuilder.Click(TreeScene.ExpandButton(Item("Vegetables")));
        // A plain click expands only Vegetables, and Fruits stays collapsed.
        Assert.Equal("Vegetables [-], >Carrot, >Fruits [+], Milk, Bread", Tree());
    }

    [Fact]
    public void SelectionSetSyncsBothWaysAndDuringAnIndication()
    {
        SelectionSet set = new SelectionSet();
        List<string> setChanges = new List<string>();
        // Each set change is recorded as the selected items, then "+" with the added items and "-"
        // with the removed ones.
        set.onSelectionChanged += (selected, added, removed) => setChanges.Add(string.Join(",", selected) + " +" + string.Join(",", added) + " -" + string.Join(",", removed));
        Build(set);
        List<string> sent = new List<string>();
        // The type names of every sent event are recorded, so the indication events can be
        // checked.
        EventsManager.Instance.OnEventFinishedSending += e => sent.Add(e.GetType().Name);

        Click("Bread");
        Assert.Equal(new[] { "Bread +Bread -" }, setChanges);
        set.SetSelection(new List<ISelectable> { Item("Milk").data.GetSelectable(), Item("Cheese").data.GetSelectable() });
        Assert.Equal("Fruits [+], Vegetables [+], Bread, Cheese*, Milk*", Tree());
        // Selection made through the set updates the tree but raises no tree selection event.
        Assert.Equal(new[] { "[Bread]" }, selectionEvents);

        set.BeginIndication();
        Click("Fruits");
        // During an indication, a click changes the set while the tree keeps showing the old
        // selection.
        Assert.Equal("Fruits [+], Vegetables [+], Bread, Cheese*, Milk*", Tree());
        Assert.Equal("Fruits +Fruits -Milk,Cheese", setChanges[setChanges.Count - 1]);
        set.EndIndication();
        // Ending the indication brings the tree into line with the set's selection.
        Assert.Equal("Fruits [+]*, Vegetables [+], Bread, Cheese, Milk", Tree());
        Assert.Equal(new[] { "UIEvent_BeginIndication", "UIEvent_EndIndication" }, sent.Where(s => s.Contains("Indication")));
    }
}
