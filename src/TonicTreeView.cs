/*
 * Keeps a tree of TonicTreeViewItem nodes in TopLevelItems and each item's children list, builds a
 * UI view for every node through an ITreeViewViewProvider, and handles click selection and
 * drag-to-reorder on those views. AddItem creates views for an item and its whole subtree, and
 * RemoveItems destroys them. Every move is done as a removal followed by a re-add, so views are
 * rebuilt and expansion state is carried over by hand. Selection always goes through SetSelection,
 * which keeps selectedItems, directSelectedItems and pivotSelection in step and mirrors the result
 * to a registered SelectionSet. Configure must run before AddItem, and drag input is expected in
 * the order HandleDragStarted, HandleDrag, HandleDragEnded, with the hovered row tracked by the
 * pointer enter and exit handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
public class TonicTreeView : MonoBehaviour
{
    /// <summary>
    /// Parent transform for top-level item views; ShouldPlaceTop and ShouldPlaceBottom also cast it
    /// to RectTransform to measure the pointer against it.
    /// </summary>
    [SerializeField]
    Transform topLevelParent;
    /// <summary>
    /// Only its top and bottom padding are read, as the depth of the drop zones above the first row
    /// and below the last row.
    /// </summary>
    [SerializeField]
    LayoutGroup contentLayoutGroup;
    /// <summary>
    /// Shown while a drag hovers in the bottom drop zone, and hidden on every other drag frame, at
    /// drag end and on viewport exit.
    /// </summary>
    [SerializeField]
    GameObject placeBottomImage;
    /// <summary>
    /// Disabled for the length of a valid drag and re-enabled at drag end; the null checks make it
    /// optional.
    /// </summary>
    [SerializeField]
    LayoutGroup scrollRectGroup;
    /// <summary>
    /// Disabled together with scrollRectGroup while dragging and restored at drag end; may be left
    /// unassigned.
    /// </summary>
    [SerializeField]
    ContentSizeFitter sizeFitter;

    /// <summary>
    /// Invoked with (new selection, old selection) from NotifySelectionChanged, so only for
    /// selection changes made through user input here.
    /// </summary>
    public Action<List<TonicTreeViewItem>, List<TonicTreeViewItem>> onSelectionChanged;
    /// <summary>
    /// Receives one record per moved item: a single list for a whole drag drop, or a one-element
    /// list from ReparentItem and ChangeItemIndex when sendEvent is true.
    /// </summary>
    public Action<List<TreeViewHierarchyChange>> onHierarchyChanged;
    /// <summary>
    /// Raised when a drag starts while some selected item's data returns false from CanReorder.
    /// </summary>
    public Action onInvalidDragStarted; 

    /// <summary>
    /// Current selection in the order items were added; SetSelection is the only path here that
    /// adds items to it one by one.
    /// </summary>
    public List<TonicTreeViewItem> selectedItems = new List<TonicTreeViewItem>();
    /// <summary>
    /// Root items in display order; index positions here match the sibling indices of their views
    /// under topLevelParent.
    /// </summary>
    [SerializeField] List<TonicTreeViewItem> TopLevelItems = new List<TonicTreeViewItem>();

    ITreeViewViewProvider viewProvider;
    bool configured;

    /// <summary>
    /// Anchor for shift-click ranges; set by a plain click and by a ctrl-click that adds an item,
    /// and cleared when that item is unselected.
    /// </summary>
    TonicTreeViewItem pivotSelection;
    /// <summary>
    /// Click handler of the row under the pointer, or null when the pointer is over no row.
    /// </summary>
    TonicTreeViewClickHandler dragOverItem;
    /// <summary>
    /// Items picked on their own (plain click, ctrl-click or external SetSelection) as opposed to
    /// those filled in by a shift range; shift-click keeps these when it trims a range.
    /// </summary>
    List<TonicTreeViewItem> directSelectedItems = new List<TonicTreeViewItem>();

    /// <summary>
    /// View of a first child that is showing an Above hint for a drop below its expanded parent,
    /// kept so the hint can be cleared later.
    /// </summary>
    TonicTreeViewItemView firstChildHint;

    /// <summary>
    /// Gates the top and bottom drop zones so they only count while the pointer is over the
    /// viewport.
    /// </summary>
    bool pointerInViewport;

    /// <summary>
    /// Set when a plain click lands on an item that is part of a multi-selection; the selection
    /// then collapses to that item on click-up unless a drag starts first.
    /// </summary>
    bool potentialSingleUpStarted;


    bool canDrag = true;

    /// <summary>
    /// Latched by HandleDragStarted when a selected item cannot be reordered; it makes HandleDrag
    /// do nothing and HandleDragEnded return after restoring layout.
    /// </summary>
    bool invalidDragBegun = false;

    bool blockMultiSelect = false;
    bool locked;


    SelectionSet registeredSelectionSet;

    /// <summary>
    /// The set is subscribed so its changes flow back into this tree, and it is stored so OnDestroy
    /// can remove the same handler.
    /// </summary>
    public void Configure(ITreeViewViewProvider viewProvider, SelectionSet selectionSetsToRegister=null)
    {
        if(selectionSetsToRegister!=null)
        {
            selectionSetsToRegister.onSelectionChanged += OnSelectionSetSelectionChanged;

            registeredSelectionSet = selectionSetsToRegister;
        }
        this.viewProvider = viewProvider;
        this.configured = true;
    }
    /// <summary>
    /// Unsubscribes from the registered SelectionSet so it stops calling into this destroyed
    /// component.
    /// </summary>
    public void OnDestroy()
    {
        if(registeredSelectionSet!=null)
        {
            registeredSelectionSet.onSelectionChanged-=OnSelectionSetSelectionChanged;
        }
    }
    /// <summary>
    /// Resolves the parent by data equivalence and then defers to the item overload. A null parent
    /// adds at the top level. If no item is equivalent to the parent, a warning is logged and
    /// nothing is added.
    /// </summary>
    public void AddItem(ITreeViewItemData itemData, ITreeViewItemData parent, int? siblingIndex = null)
    {
        List<TonicTreeViewItem> items = GetAllItemsInOrderedList();
        TonicTreeViewItem item = new TonicTreeViewItem(itemData);
        if(parent !=null)
        {

            TonicTreeViewItem resolvedParent = null;
            // The loop does not break, so when several items are equivalent the last one in
            // flattened order becomes the parent.
            foreach(TonicTreeViewItem eachItem in items)
            {
                if(eachItem.data.IsEquivilent(parent))
                {

                    resolvedParent = eachItem;
                }
            }

            if(resolvedParent!=null)
            {
                AddItem(item, resolvedParent, siblingIndex);
            }
            else
            {
                Debug.LogWarning("no equivilent parent found to add as a child");
            }
        }
        else
        {
            AddItem(item, null, siblingIndex);
        }
    }
    /// <summary>
    /// Inserts into the model and then builds views for the item and every node already in its
    /// children. A null siblingIndex appends, and an index past the end is clamped. For example,
    /// with 3 roots and siblingIndex 7 the item goes in at 3. A parent that is not in the tree logs
    /// a warning and adds nothing.
    /// </summary>
    public void AddItem(TonicTreeViewItem item, TonicTreeViewItem parent, int? siblingIndex = null)
    {
        if(!configured)
        {
            Debug.LogError("Tree View Not Configured");
            return;
        }
        int actualIndex = siblingIndex ?? 0;
        if (parent == null)
        {
            if (siblingIndex == null)
            {
                actualIndex = TopLevelItems.Count;
            }
            if (actualIndex > TopLevelItems.Count)
            {
                actualIndex = TopLevelItems.Count;
            }
            TopLevelItems.Insert(actualIndex, item);
        }
        else 
        {
            // The parent must already be in the tree; otherwise the item is left out of the model
            // and gets no view.
            if(GetAllItemsInOrderedList().Contains(parent))
            {
                if (siblingIndex == null)
                {
                    actualIndex = parent.children.Count;
                }
                if (actualIndex > parent.children.Count)
                {
                    actualIndex = parent.children.Count;
                }
                parent.AddChild(item, actualIndex);
            }
            else
            {
                Debug.LogWarning("Attempted to add item with invalid parent");
                return;
            }
        }
        // The same clamped index sets the view's transform sibling index, so view order follows
        // model order. Child views are created after the item's own view because they are parented
        // under it.
        CreateView(item, parent, actualIndex);
        CreateAllChildViews(item);
    }

    /// <summary>
    /// Works in two passes. It destroys the views of the listed items and of all their descendants,
    /// then detaches only the listed items from their parents. Descendants stay in the removed
    /// items' children lists, so a removed subtree can be re-added whole, which ReparentItem,
    /// ChangeItemIndex and drag drops rely on.
    /// </summary>
    public void RemoveItems(List<TonicTreeViewItem> itemsToRemove)
    {
        List<TonicTreeViewItem> itemsToClose = new List<TonicTreeViewItem>();
        foreach (TonicTreeViewItem item in itemsToRemove)
        {
            if (!itemsToClose.Contains(item))
            {
                itemsToClose.Add(item);
            }
            foreach (TonicTreeViewItem childItem in item.GetAllChildItemsInOrderedList())
            {
                if (!itemsToClose.Contains(childItem))
                {
                    itemsToClose.Add(childItem);
                }
            }
        }

        // Each view is destroyed once, because itemsToClose was de-duplicated even when a listed
        // item is also a descendant of another listed item.
        foreach (TonicTreeViewItem item in itemsToClose)
        {
            item.view.HandleDestroy();
        }


        // Parents are looked up before any detaching, while every listed item is still reachable.
        // Each item must appear once in the list, because Dictionary.Add throws on a repeated key.
        Dictionary<TonicTreeViewItem, TonicTreeViewItem> parents = new Dictionary<TonicTreeViewItem, TonicTreeViewItem>();
        foreach (TonicTreeViewItem itemToRemove in itemsToRemove)
        {

            parents.Add(itemToRemove, GetItemParent(itemToRemove));
        }

        foreach (KeyValuePair<TonicTreeViewItem, TonicTreeViewItem> pair in parents)
        {
            if (pair.Value != null)
            {
                pair.Value.RemoveChild(pair.Key);
            }
            else
            {
                // Only top-level items get RemoveSelf here; for a child, RemoveChild on the parent
                // is the only step taken.
                TopLevelItems.Remove(pair.Key);
                pair.Key.view.RemoveSelf();
            }
        }
    }

    /// <summary>
    /// Maps each data to the first equivalent item in flattened order, then removes those items
    /// with their subtrees.
    /// </summary>
    public void RemoveItems(List<ITreeViewItemData>itemsToRemove)
    {
        List<TonicTreeViewItem> topItemsToRemove = new List<TonicTreeViewItem>();
        foreach (ITreeViewItemData eachData in itemsToRemove)
        {
            topItemsToRemove.Add(GetItem(eachData));
        }
        RemoveItems(topItemsToRemove);
    }

    /// <summary>
    /// Copies TopLevelItems first, because RemoveItems removes from that list while it runs.
    /// </summary>
    public void ClearAllItems()
    {
        List<TonicTreeViewItem> itemsToRemove = new List<TonicTreeViewItem>();
        foreach (TonicTreeViewItem item in TopLevelItems)
        {
            itemsToRemove.Add(item);
            
        }
        RemoveItems(itemsToRemove);
        // Selection state is reset directly, without SetSelection, so no view updates and no
        // selection events follow.
        pivotSelection = null;
        directSelectedItems = new List<TonicTreeViewItem>();
        selectedItems = new List<TonicTreeViewItem>();
    }

    /// <summary>
    /// Linear search of the flattened tree; returns the first equivalent item, or null if none
    /// matches.
    /// </summary>
    public TonicTreeViewItem GetItem(ITreeViewItemData searchedForData)
    {

        foreach(TonicTreeViewItem item in GetAllItemsInOrderedList())
        {
            if(item.data.IsEquivilent(searchedForData))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Scans every item's children list, so each call costs a pass over the whole tree. Returns
    /// null both for a top-level item and for an item that is not in the tree.
    /// </summary>
    public TonicTreeViewItem GetItemParent(TonicTreeViewItem item)
    {
        foreach(TonicTreeViewItem eachItem in GetAllItemsInOrderedList())
        {
            if(eachItem.children.Contains(item))
            {
                return eachItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Pre-order listing: each root is followed by the list from its GetAllChildItemsInOrderedList,
    /// and roots keep their TopLevelItems order. The list is built fresh on each call, so callers
    /// may change it.
    /// </summary>
    public List<TonicTreeViewItem> GetAllItemsInOrderedList()
    {
        List<TonicTreeViewItem> allItems = new List<TonicTreeViewItem>();
        foreach(TonicTreeViewItem item in TopLevelItems)
        {
            allItems.Add(item);
            allItems.AddRange(item.GetAllChildItemsInOrderedList());
        }
         
        return allItems;
    }

    /// <summary>
    /// Keeps only items that have no collapsed expandable item among their ancestors. For example,
    /// with A collapsed, its child B and B's child C are both dropped, even if B is expanded,
    /// because each upward walk reaches A.
    /// </summary>
    public List<TonicTreeViewItem> PruneHiddenItems (List<TonicTreeViewItem> items)
    {
        List<TonicTreeViewItem> validItems = new List<TonicTreeViewItem>();
        foreach(TonicTreeViewItem item in items)
        {
            TonicTreeViewItem itemParent = GetItemParent(item);
            bool parentCollapsed = false;
            while(itemParent!=null)
            {
                if(itemParent.view is TonicTreeViewExpandableItemView && !((itemParent.view as TonicTreeViewExpandableItemView)).expanded)
                {
                    parentCollapsed = true;
                    break;
                }
                itemParent = GetItemParent(itemParent);
            }

            if(!parentCollapsed)
            {
                validItems.Add(item);
            }
        }

        return validItems;
    }

    /// <summary>
    /// Moves the item and its subtree to the end of newParent's children, or to the end of the top
    /// level when newParent is null. Expansion of the item and its descendants is recorded first,
    /// because RemoveItems destroys their views and AddItem builds new ones.
    /// </summary>
    public void ReparentItem(TonicTreeViewItem item, TonicTreeViewItem newParent, bool sendEvent)
    {
        TonicTreeViewItem oldParent = GetItemParent(item);
        int oldIndex;
        if(oldParent ==null)
        {
            oldIndex = TopLevelItems.IndexOf(item);
        }
        else
        {
            oldIndex = oldParent.children.IndexOf(item);
        }

        List<TonicTreeViewItem> itemsToExpand = new List<TonicTreeViewItem>();
        if((item.view is TonicTreeViewExpandableItemView)&&(item.view as TonicTreeViewExpandableItemView).expanded)
        {
            itemsToExpand.Add(item);
        }
        foreach(TonicTreeViewItem childItem in item.GetAllChildItemsInOrderedList())
        {
             if((childItem.view is TonicTreeViewExpandableItemView)&&(childItem.view as TonicTreeViewExpandableItemView).expanded)
             {
                itemsToExpand.Add(childItem);
             }
        }


        List<TonicTreeViewItem> removeItems = new List<TonicTreeViewItem>();
        removeItems.Add(item);
        RemoveItems(removeItems);

        AddItem(item, newParent);

        // ExpandItems also expands every ancestor of each listed item, so if anything moved was
        // expanded, newParent and its ancestors open as well.
        ExpandItems(itemsToExpand);
        if(sendEvent && onHierarchyChanged!=null)
        {
            // The item was appended, so its new index is the last position; for example, if
            // newParent now has 3 children the reported index is 2.
            int newIndex = newParent != null ? newParent.children.Count-1 : TopLevelItems.Count-1;
            TreeViewHierarchyChange change = new TreeViewHierarchyChange(item,newParent,oldParent,newIndex,oldIndex);
            onHierarchyChanged.Invoke(new List<TreeViewHierarchyChange>(){change});
        }
    }

    /// <summary>
    /// Moves the item within its current parent. The index counts positions among the remaining
    /// siblings after the item is taken out. For example, moving A from [A,B,C] to index 1 gives
    /// [B,A,C].
    /// </summary>
    public void ChangeItemIndex(TonicTreeViewItem item, int index, bool sendEvent)
    {
        TonicTreeViewItem oldParent = GetItemParent(item);
        int oldIndex;
        if(oldParent ==null)
        {
            oldIndex = TopLevelItems.IndexOf(item);
        }
        else
        {
            oldIndex = oldParent.children.IndexOf(item);
        }

        List<TonicTreeViewItem> removeItems = new List<TonicTreeViewItem>();
        removeItems.Add(item);
        RemoveItems(removeItems);

        AddItem(item, oldParent, index);

        if(sendEvent && onHierarchyChanged != null)
        {
            TreeViewHierarchyChange change = new TreeViewHierarchyChange(item,oldParent,oldParent,index,oldIndex);
            onHierarchyChanged.Invoke(new List<TreeViewHierarchyChange>(){change});
        }
    }

    /// <summary>
    /// Returns -1 when the item is in neither TopLevelItems nor any item's children, as
    /// List.IndexOf does.
    /// </summary>
    public int GetItemSiblingIndex(TonicTreeViewItem item)
    {
        TonicTreeViewItem itemParent = GetItemParent(item);
        if(itemParent == null)
        {
            return TopLevelItems.IndexOf(item);
        }
        else
        {
            return itemParent.children.IndexOf(item);
        }
    }

    public void SetCanDrag(bool canDrag)
    {
        this.canDrag = canDrag;
    }
    public void SetBlockMultiSelect(bool blockMultiSelect)
    {
        this.blockMultiSelect = blockMultiSelect;
    }

    /// <summary>
    /// While locked, clicks change no selection and drag calls return at once.
    /// </summary>
    public void SetLocked(bool locked)
    {
        this.locked=locked;
    }
    /// <summary>
    /// Clears potentialSingleUpStarted first, so dragging a multi-selection keeps it intact instead
    /// of collapsing it on click-up. This happens even when dragging is disabled or locked.
    /// </summary>
    public void HandleDragStarted()
    {
        potentialSingleUpStarted = false;
        if(!canDrag)
        {
            return;
        }

        if(locked)
        {
            return;
        }

        // One selected item that refuses reordering marks the whole drag invalid; the layout
        // components then stay enabled.
        foreach(TonicTreeViewItem item in selectedItems)
        {
            if(!item.data.CanReorder())
            {
                invalidDragBegun = true;
                 if(onInvalidDragStarted!=null)
                 {
                     onInvalidDragStarted.Invoke();
                 }
                return;
            }
        }
        // Turning off the size fitter and layout group stops the content from resizing while drag
        // hints are shown.
        if(sizeFitter!=null)
        {
            sizeFitter.enabled = false;
        }
        if(scrollRectGroup!=null)
        {
            scrollRectGroup.enabled = false;
        }
    }

    /// <summary>
    /// Runs for each drag update and only refreshes hints; the tree is not changed until
    /// HandleDragEnded.
    /// </summary>
    public void HandleDrag()
    {
        if(!canDrag)
        {
            return;
        }

        if(invalidDragBegun)
        {
            return;
        }

        if(locked)
        {
            return;
        }
        if(dragOverItem !=null)
        {
            TonicTreeViewItemView.DragState state = dragOverItem.GetDragState();

            // Dropping below an expanded parent that has children places the items before its
            // first child. The hint therefore moves to an Above hint on that child, and
            // HandleDragEnded applies the same rule.
            if(dragOverItem.view.item.children.Count>0 && state == TonicTreeViewItemView.DragState.Below && dragOverItem.view is TonicTreeViewExpandableItemView && (dragOverItem.view as TonicTreeViewExpandableItemView).expanded)
            {
                dragOverItem.view.ShowDragHint(TonicTreeViewItemView.DragState.None);
                dragOverItem.view.item.children[0].view.ShowDragHint(TonicTreeViewItemView.DragState.Above);
                firstChildHint = dragOverItem.view.item.children[0].view;
            }
            else
            {
                // An Insert hint over an item whose CanBeParent is false is shown as no hint.
                if(!dragOverItem.view.item.CanBeParent() && state == TonicTreeViewItemView.DragState.Insert)
                {
                    state = TonicTreeViewItemView.DragState.None;
                }
                dragOverItem.view.ShowDragHint(state);

                // With no hint or an Above hint on this row, a first-child hint left by an earlier
                // frame is cleared.
                if(state == TonicTreeViewItemView.DragState.None || state == TonicTreeViewItemView.DragState.Above)
                {
                    if(firstChildHint!= null)
                    {

                        firstChildHint.ShowDragHint(TonicTreeViewItemView.DragState.None);
                        firstChildHint = null;
                    }
                }
            }

            // Clears a top-zone hint left on the first root once a different row shows a hint. The
            // first root keeps its own hint when it is the row being hovered.
            if(state != TonicTreeViewItemView.DragState.None && dragOverItem.view.item != (TopLevelItems[0].view.item))
            {
                TopLevelItems[0].view.ShowDragHint(TonicTreeViewItemView.DragState.None);
            }
            placeBottomImage.SetActive(false);
            
        }
        else
        {

            // The bottom zone is tested first, so when both zones match the pointer, the bottom
            // wins.
            if(ShouldPlaceBottom())
            {
                
                placeBottomImage.SetActive(true);
            }
            else if(ShouldPlaceTop())
            {
                TopLevelItems[0].view.ShowDragHint(TonicTreeViewItemView.DragState.Above);
            }
            else
            {
                TopLevelItems[0].view.ShowDragHint(TonicTreeViewItemView.DragState.None);
                placeBottomImage.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Restores layout and hides the bottom image, then works out the drop target. It removes all
    /// moved items in one pass and re-adds them in flattened order at the target. Last, it restores
    /// expansion and sends one onHierarchyChanged list.
    /// </summary>
    public void HandleDragEnded()
    {
        if(!canDrag)
        {
            return;
        }

        if(locked)
        {
            return;
        }
        if(scrollRectGroup!=null)
        {
            scrollRectGroup.enabled = true;
        }
        if(sizeFitter!=null)
        {
            sizeFitter.enabled = true;
        }
        placeBottomImage.SetActive(false);
        // An invalid drag ends here with nothing moved, and the latch is cleared for the next
        // drag.
        if(invalidDragBegun)
        {
            invalidDragBegun = false;
            return;
        }
        if(dragOverItem!=null|| ShouldPlaceBottom() || ShouldPlaceTop())
        {
            // No drop happens on a row that shows no hint and cannot be a parent. If the row can
            // be a parent, the None state matches no case below, so pivotNewParent stays null and
            // the items are appended at the end of the top level.
            if(dragOverItem !=null && dragOverItem.GetDragState()== TonicTreeViewItemView.DragState.None && !(dragOverItem.view.item.CanBeParent() ))
            {
                return;
            }
            TonicTreeViewItemView.DragState dragState = TonicTreeViewItemView.DragState.Below;
            TonicTreeViewItem dragOntoItem = null;
            if (dragOverItem != null)
            {
                dragState = dragOverItem.GetDragState();

                dragOntoItem = dragOverItem.view.item;

                // Mirrors the rule in HandleDrag: a drop below an expanded parent with children
                // becomes a drop above its first child.
                if(dragOverItem.view.item.children.Count>0 && dragState == TonicTreeViewItemView.DragState.Below && dragOverItem.view is TonicTreeViewExpandableItemView && (dragOverItem.view as TonicTreeViewExpandableItemView).expanded)
                {
                    dragOntoItem = dragOverItem.view.item.children[0].view.item;
                    dragState = TonicTreeViewItemView.DragState.Above;
                }
            }
            else if (ShouldPlaceBottom())
            {
                // The bottom zone drops after the last root and the top zone drops before the
                // first root.
                dragOntoItem = TopLevelItems[TopLevelItems.Count-1];
                dragState = TonicTreeViewItemView.DragState.Below;
            }
            else
            {
                dragOntoItem = TopLevelItems[0];
                dragState = TonicTreeViewItemView.DragState.Above;
            }


            List<TonicTreeViewItem> itemsToMove = new List<TonicTreeViewItem>();
            List<TonicTreeViewItem> itemsToIgnore = new List<TonicTreeViewItem>();

            itemsToMove.AddRange(selectedItems);

            foreach (TonicTreeViewItem item in itemsToMove)
            {
                // The drop target itself is not moved, and neither is any item that has the target
                // among its descendants, since that would put the item inside its own subtree.
                if (item == dragOntoItem)
                {
                    itemsToIgnore.Add(item);
                }
                else if (ItemIsChildAtAnyDepthOfOtherItem(dragOntoItem, item))
                {
                    itemsToIgnore.Add(item);
                }
                else
                {
                    List<TonicTreeViewItem> itemParents = GetAllParentItems(item);

                    foreach (TonicTreeViewItem parent in itemParents)
                    {
                        // Items inside a collapsed ancestor are left where they are. Ignored items
                        // are removed after the loop, so itemsToMove is not changed while it is
                        // being enumerated.
                        if (parent.view is TonicTreeViewExpandableItemView && !((parent.view as TonicTreeViewExpandableItemView)).expanded)
                        {
                            itemsToIgnore.Add(item);
                            break;
                        }
                    }
                }
            }
            foreach (TonicTreeViewItem item in itemsToIgnore)
            {
                itemsToMove.Remove(item);
            }

            // Re-adding in flattened order keeps the moved items in the order they had on screen,
            // whatever order they were selected in.
            itemsToMove = SortItemsByFlattenedOrder(itemsToMove);
            Dictionary<TonicTreeViewItem, TonicTreeViewItem> oldParents = new Dictionary<TonicTreeViewItem, TonicTreeViewItem>();
            Dictionary<TonicTreeViewItem, int> oldIndexes = new Dictionary<TonicTreeViewItem, int>();
            // Old parents and indices are captured before anything is removed, so the change
            // records report positions in the original tree.
            foreach (TonicTreeViewItem item in itemsToMove)
            {
                TonicTreeViewItem itemParent = GetItemParent(item);
                oldParents.Add(item, itemParent);
                int itemIndex;
                if (itemParent == null)
                {
                    itemIndex = TopLevelItems.IndexOf(item);
                }
                else
                {
                    itemIndex = itemParent.children.IndexOf(item);
                }
                oldIndexes.Add(item, itemIndex);
            }


            // Removes all moved items at once; their subtrees stay attached to them for the
            // re-add.
            RemoveItems(itemsToMove);

            TonicTreeViewItem pivotNewParent = null;
            bool pivotIsSiblingInsert = false;
            int pivotSiblingIndex = 0;
            // The target position is read after the removal, so it counts only the siblings that
            // remain. For example, moving B and C below D in roots [A,B,C,D] leaves [A,D], D at 1
            // and an insert index of 2, which gives [A,D,B,C].
            switch (dragState)
            {
                case TonicTreeViewItemView.DragState.Insert:
                    pivotNewParent = dragOntoItem;
                    break;
                case TonicTreeViewItemView.DragState.Above:
                    pivotIsSiblingInsert = true;
                    pivotNewParent = GetItemParent(dragOntoItem);
                    if (pivotNewParent == null)
                    {
                        pivotSiblingIndex = TopLevelItems.IndexOf(dragOntoItem);
                    }
                    else
                    {
                        pivotSiblingIndex = pivotNewParent.children.IndexOf(dragOntoItem);
                    }
                    break;
                case TonicTreeViewItemView.DragState.Below:
                    pivotIsSiblingInsert = true;
                    pivotNewParent = GetItemParent(dragOntoItem);
                    if (pivotNewParent == null)
                    {
                        pivotSiblingIndex = TopLevelItems.IndexOf(dragOntoItem);
                    }
                    else
                    {
                        pivotSiblingIndex = pivotNewParent.children.IndexOf(dragOntoItem);
                    }
                    pivotSiblingIndex++;
                    break;
            }

            // Collects the moved items and their descendants once each; they are used below to
            // restore expansion and redraw it.
            List<TonicTreeViewItem> selectionAndChildItems = new List<TonicTreeViewItem>();
            foreach (TonicTreeViewItem item in itemsToMove)
            {
                if(!selectionAndChildItems.Contains(item))
                {
                    selectionAndChildItems.Add(item);
                }
                foreach(TonicTreeViewItem childItem in item.GetAllChildItemsInOrderedList())
                {
                    if(!selectionAndChildItems.Contains(childItem))
                    {
                        selectionAndChildItems.Add(childItem);
                    }
                }
            }

            List<TonicTreeViewItem> itemsToExpand = new List<TonicTreeViewItem>();

            foreach (TonicTreeViewItem item in selectionAndChildItems)
            {

                // Expansion is read from the views the items held before the re-add, since AddItem
                // gives each of them a new view.
                if (item.view is TonicTreeViewExpandableItemView && (item.view as TonicTreeViewExpandableItemView).expanded)
                {
                    itemsToExpand.Add(item);
                }
            }

            List<TreeViewHierarchyChange> changes = new List<TreeViewHierarchyChange>();

            if (pivotIsSiblingInsert)
            {
                // Items go in at consecutive indices from the pivot. Each index is clamped to the
                // current child count, so the recorded change carries the position actually used.
                for (int i = 0; i < itemsToMove.Count; i++)
                {
                    int thisItemSiblingIndex = pivotSiblingIndex + i;
                    if (pivotNewParent == null && thisItemSiblingIndex > (TopLevelItems.Count))
                    {
                        thisItemSiblingIndex = TopLevelItems.Count;
                    }
                    else if (pivotNewParent != null && thisItemSiblingIndex > (pivotNewParent.children.Count))
                    {
                        thisItemSiblingIndex = pivotNewParent.children.Count;
                    }
                    AddItem(itemsToMove[i], pivotNewParent, thisItemSiblingIndex);
                    changes.Add(new TreeViewHierarchyChange(itemsToMove[i], pivotNewParent, oldParents[itemsToMove[i]], thisItemSiblingIndex, oldIndexes[itemsToMove[i]]));
                }
            }
            else
            {
                // Dropping onto an item appends each moved item to its children, and the reported
                // index is the last position after the append.
                foreach (TonicTreeViewItem item in itemsToMove)
                {
                    AddItem(item, pivotNewParent);
                    int thisItemSiblingIndex = 0;
                    if (pivotNewParent == null)
                    {
                        thisItemSiblingIndex = TopLevelItems.Count - 1;
                    }
                    else
                    {
                        thisItemSiblingIndex = pivotNewParent.children.Count - 1;
                    }
                    changes.Add(new TreeViewHierarchyChange(item, pivotNewParent, oldParents[item], thisItemSiblingIndex, oldIndexes[item]));

                }
            }
            dragOntoItem.view.ShowDragHint(TonicTreeViewItemView.DragState.None);
            if(firstChildHint!=null)
            {
                firstChildHint.ShowDragHint(TonicTreeViewItemView.DragState.None);
                firstChildHint = null;
            }
            // A target that now has children is expanded so the dropped items are visible; this
            // cast assumes the target's view is expandable.
            if (dragOntoItem.children.Count > 0 && dragState == TonicTreeViewItemView.DragState.Insert)
            {
                (dragOntoItem.view as TonicTreeViewExpandableItemView).Expand();
            }


            // Each previously expanded item is found again by data through GetItem, and its new
            // view is expanded. Unlike ExpandItems, this does not expand ancestors.
            foreach(TonicTreeViewItem expandedItem in itemsToExpand)
            {
                (GetItem(expandedItem.data).view as TonicTreeViewExpandableItemView).Expand();
            }

            // Rebuilds the layout under this component's RectTransform now rather than later in
            // the frame, before HandleReparented and RedrawExpansionState run.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

            foreach (TonicTreeViewItem item in itemsToMove)
            {

                item.HandleReparented();
            }
            foreach(TonicTreeViewItem item in selectionAndChildItems)
            {
                if(item.view is TonicTreeViewExpandableItemView)
                {
                    (item.view as TonicTreeViewExpandableItemView).RedrawExpansionState();
                }
            }

            if(onHierarchyChanged!=null)
            {
                onHierarchyChanged.Invoke(changes);
            }
        }
    }

    /// <summary>
    /// Completes a plain click that HandleItemClickStart put off: with no drag in between, the
    /// multi-selection collapses to the clicked item, which also becomes the pivot and the only
    /// direct item.
    /// </summary>
    public void HandleItemClickUp(TonicTreeViewItem item)
    {
        if(locked)
        {
            return;
        }
        if(potentialSingleUpStarted)
        {
            List<TonicTreeViewItem> newSelection = new List<TonicTreeViewItem>();
            pivotSelection = item;
            newSelection.Add(item);
            directSelectedItems = new List<TonicTreeViewItem>(){item};
            foreach (TonicTreeViewItem eachItem in newSelection)
            {
                if(!selectedItems.Contains(eachItem))
                {

                    // The view states are set here, before SetSelection, which then updates
                    // selectedItems and raises the selection event.
                    eachItem.view.selection.SetSelected(true);
                }
            }

            foreach(TonicTreeViewItem eachItem in selectedItems)
            {
                if(!newSelection.Contains(eachItem))
                {

                    eachItem.view.selection.SetUnselected(true);
                }
            }

            SetSelection(newSelection,false);
            potentialSingleUpStarted = false;
        }
    }

    public void HandleItemPointerEnter(TonicTreeViewClickHandler item)
    {

        dragOverItem = item;
    }

    /// <summary>
    /// Only the handler that is currently hovered clears dragOverItem, so an exit from the previous
    /// row that arrives after the next row's enter does not lose the new row. Any exit clears the
    /// first-child hint.
    /// </summary>
    public void HandleItemPointerExit(TonicTreeViewClickHandler item)
    {
        if(dragOverItem == item)
        {
            item.view.ShowDragHint(TonicTreeViewItemView.DragState.None);

            dragOverItem = null;
        }

        if(firstChildHint!=null)
        {
         
            firstChildHint.ShowDragHint(TonicTreeViewItemView.DragState.None);
            firstChildHint = null;
        }
    }

    /// <summary>
    /// Builds a new selection in one of three modes: ctrl or command toggles, shift extends a range
    /// from the pivot, and a plain click selects a single item. The result is applied through
    /// SetSelection as a user change, so onSelectionChanged can fire.
    /// </summary>
    public void HandleItemClickStart(TonicTreeViewItem item)
    {
        if(locked)
        {
            return;
        }
      
        List<TonicTreeViewItem> previousSelection = GetCurrentSelectionAsNewList();
        List<TonicTreeViewItem> newSelection = new List<TonicTreeViewItem>();

        // Toggle mode starts from the current selection. Adding an item makes it the pivot.
        // Afterwards directSelectedItems is the whole new selection, so items filled in by an
        // earlier range also become direct.
        if(!blockMultiSelect && (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)))
        {
            newSelection.AddRange(selectedItems);
            if(selectedItems.Contains(item))
            {
                newSelection.Remove(item);
                if(pivotSelection == item)
                {
                    pivotSelection = null;
                }
            }
            else
            {
                newSelection.Add(item);
                pivotSelection = item;
            }
            directSelectedItems = newSelection;
        }
        else if(!blockMultiSelect && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
        {
            // Range indices are positions in the visible flattened list, so rows inside collapsed
            // items are never added to a range.
            List<TonicTreeViewItem> allItems = GetAllItemsInOrderedList();
            allItems = PruneHiddenItems(allItems);
            int itemIndex = allItems.IndexOf(item);

            // With no pivot, such as after ctrl-deselecting the pivot, or with the pivot hidden, the
            // nearer end of the current selection becomes the pivot. A click before the first
            // selected row pivots on the first one, any other click on the last. Indices here are
            // in the pruned list, so hidden selected rows are skipped; with no visible selection
            // both bounds are null and index 0 is used.
            if(pivotSelection == null || !allItems.Contains(pivotSelection))
            {

                int? firstIndex = null;
                int? lastIndex = null;
                foreach(TonicTreeViewItem selectedItem in selectedItems)
                {

                    int index = allItems.IndexOf(selectedItem);
                    if(index < 0)
                    {
                        continue;
                    }
                    if(firstIndex == null && lastIndex==null)
                    {

                        firstIndex = index;
                        lastIndex = index;
                    }
                    else
                    {
                        if(firstIndex>index)
                        {

                            firstIndex = index;
                        }
                        if(lastIndex<index)
                        {

                            lastIndex = index;
                        }
                    }
                }

                // A comparison with a null int? is false, so with no visible selection the else
                // branch runs and the fallback index 0 is used.
                if(itemIndex< firstIndex)
                {

                    pivotSelection = allItems[firstIndex??0];
                }
                else
                {

                    pivotSelection = allItems[lastIndex??0];

                }

            }
            int pivotIndex = allItems.IndexOf(pivotSelection);
            // Shift-clicking a selected item trims the range back to the clicked item. Non-direct
            // items beyond it are dropped, and the span up to the pivot is filled in. For example,
            // with visible rows [A,B,C,D,E], pivot D, selection B..D and only D direct,
            // shift-clicking C leaves C and D.
            if(selectedItems.Contains(item))
            {

                newSelection.AddRange(selectedItems);
                if(itemIndex < pivotIndex)
                {
                    for (int i = 0; i< (itemIndex); i ++)
                    {
                        if(newSelection.Contains(allItems[i]) && !directSelectedItems.Contains(allItems[i]))
                        {

                            newSelection.Remove(allItems[i]);
                        }
                    }

                    for ( int i = itemIndex; i <= pivotIndex; i ++)
                    {
                        if(!newSelection.Contains(allItems[i]))
                        {
                            newSelection.Add(allItems[i]);
                        }
                    }
                }
                else if(itemIndex> pivotIndex)
                {
                    for (int i = allItems.Count-1; i> (itemIndex); i-- )
                    {
                        if(newSelection.Contains(allItems[i]) && !directSelectedItems.Contains(allItems[i]))
                        {
                            newSelection.Remove(allItems[i]);
                        }
                    }

                    for ( int i = itemIndex; i >= pivotIndex; i -- )
                    {
                        if(!newSelection.Contains(allItems[i]))
                        {
                            newSelection.Add(allItems[i]);
                        }
                    }
                }
                else
                {

                    // Shift-clicking the pivot reduces the selection to the direct items plus the
                    // pivot. This list is the same object as directSelectedItems, so the Add below
                    // also adds to it.
                    newSelection = directSelectedItems;
                    if(!newSelection.Contains(item))
                    {

                        newSelection.Add(item);
                    }
                }
            }
            else
            {
                // Shift-clicking an unselected item starts from the direct items only, so earlier
                // range fills are dropped. Every row between the click and the pivot ends up
                // selected. Rows in that span that were direct stop being direct, which lets a
                // later shift-click trim them. For example, with A direct and the pivot,
                // shift-clicking D selects A through D and leaves no direct items.
                newSelection.AddRange(directSelectedItems);
                if(itemIndex < pivotIndex)
                {
                    for (int i = 0; i< allItems.Count; i ++)
                    {
                        
                        if(i >= itemIndex && i <= pivotIndex)
                        {
                            if(directSelectedItems.Contains(allItems[i]))
                            {

                                directSelectedItems.Remove(allItems[i]);
                            }
                            else
                            {

                                newSelection.Add(allItems[i]);
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i< allItems.Count; i ++)
                    {
                        if(i >= pivotIndex && i <= itemIndex)
                        {
                            if(directSelectedItems.Contains(allItems[i]))
                            {

                                directSelectedItems.Remove(allItems[i]);
                            }
                            else
                            {

                                newSelection.Add(allItems[i]);
                            }
                        }
                    }
                }

            }
        }
        else
        {

            // A plain click on an item that belongs to a multi-selection is put off until
            // click-up, so a drag that starts now carries the whole selection.
            if(selectedItems.Count>1 && selectedItems.Contains(item))
            {
                potentialSingleUpStarted = true;
                return;
            }
            pivotSelection = item;
            newSelection.Add(item);
            directSelectedItems = new List<TonicTreeViewItem>(){item};
        }
        SetSelection(newSelection,false);
    }

    public void HandleViewportEnter()
    {
        pointerInViewport = true;
    }

    /// <summary>
    /// Leaving the viewport also hides the bottom drop indicator, since the drop zones only count
    /// while the pointer is inside.
    /// </summary>
    public void HandleViewportExit()
    {
        pointerInViewport = false;
        if(placeBottomImage!=null)
        {
            placeBottomImage.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a view through the provider and places it at the given sibling index. Child views are
    /// placed under the parent's childrenTranformParent, so a parent's view must be a
    /// TonicTreeViewExpandableItemView. Selection visuals come from selectedItems, so a rebuilt
    /// view of a selected item stays marked as selected.
    /// </summary>
    void CreateView(TonicTreeViewItem item, TonicTreeViewItem parent, int siblingIndex)
    {
        TonicTreeViewItemView view = viewProvider.CreateViewForItem(item.data);
        Transform parentTransform = topLevelParent;
        if(parent!=null)
        {
            parentTransform = (parent.view as TonicTreeViewExpandableItemView).childrenTranformParent;
        }
        view.transform.SetParent(parentTransform,false);
        view.transform.SetSiblingIndex(siblingIndex);
        view.Configure(item);

        if(selectedItems.Contains(item))
        {
            view.selection.SetSelected(false);
        }
        else
        {

            view.selection.SetUnselected(true);
        }

        item.view = view;
    }

    /// <summary>
    /// Recursive and depth-first: each child's view exists before its own children's views, which
    /// are parented under it.
    /// </summary>
    void CreateAllChildViews(TonicTreeViewItem item)
    {
        for(int i = 0; i < item.children.Count; i ++)
        {
            CreateView(item.children[i], item, i);
            CreateAllChildViews(item.children[i]);
        }
    }

    /// <summary>
    /// True when item is somewhere below otherItem; false when the two are the same item.
    /// </summary>
    bool ItemIsChildAtAnyDepthOfOtherItem(TonicTreeViewItem item, TonicTreeViewItem otherItem)
    {
        foreach(TonicTreeViewItem child in otherItem.children)
        {
            if(child == item)
            {

                return true;
            }
            if(ItemIsChildAtAnyDepthOfOtherItem(item, child))
            {

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps the tree's flattened order and filters it down to the given items. Duplicates in the
    /// input collapse to one entry, and items not in the tree are dropped.
    /// </summary>
    List<TonicTreeViewItem> SortItemsByFlattenedOrder(List<TonicTreeViewItem> items)
    {
        List<TonicTreeViewItem> orderedItems = GetAllItemsInOrderedList();

        List<TonicTreeViewItem> itemsToRemove = new List<TonicTreeViewItem>();

        foreach(TonicTreeViewItem item in orderedItems)
        {
            if(!items.Contains(item))
            {
                itemsToRemove.Add(item);
            }
        }

        foreach(TonicTreeViewItem item in itemsToRemove)
        {
            orderedItems.Remove(item);
        }

        return orderedItems;
    }

    /// <summary>
    /// Returns the ancestors nearest first, ending at the top-level item; the list is empty for a
    /// top-level item.
    /// </summary>
    List<TonicTreeViewItem> GetAllParentItems(TonicTreeViewItem item)
    {
        List<TonicTreeViewItem> parentItems = new List<TonicTreeViewItem>();
        TonicTreeViewItem childItem = item;
        bool searching = true;
        while(searching)
        {
            TonicTreeViewItem parentItem = GetItemParent(childItem);
            if(parentItem == null)
            {
                searching = false;
                break;
            }
            else
            {
                parentItems.Add(parentItem);
                childItem = parentItem;
            }
        }

        return parentItems;
    }

    /// <summary>
    /// The pointer is converted into topLevelParent's local space; the null camera suits a
    /// screen-space overlay canvas. Negating the point makes y grow downward from the rect's pivot,
    /// and the pointer is in the top zone when that value is no more than the layout's top padding
    /// and no row is hovered.
    /// </summary>
    bool ShouldPlaceTop()
    {
        Vector2 localMousePosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(topLevelParent as RectTransform, Input.mousePosition, null, out localMousePosition);
        localMousePosition *= -1;

        return (pointerInViewport && dragOverItem ==null && localMousePosition.y <= contentLayoutGroup.padding.top);
    }

    /// <summary>
    /// Uses sizeDelta.y as the content height. For example, with height 500 and bottom padding 20,
    /// any flipped y of 480 or more is in the bottom zone, provided the pointer is in the viewport
    /// over no row.
    /// </summary>
    bool ShouldPlaceBottom()
    {
        Vector2 localMousePosition = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(topLevelParent as RectTransform, Input.mousePosition, null, out localMousePosition);
        localMousePosition *= -1;

        float sizeY = (topLevelParent as RectTransform).sizeDelta.y;

        sizeY -= contentLayoutGroup.padding.bottom;


        return (pointerInViewport && dragOverItem ==null && localMousePosition.y >= sizeY);
    }

    /// <summary>
    /// Expands each listed item and every ancestor above it, so each one ends up visible. Null
    /// entries are skipped, and items that are already expanded or not expandable are left as they
    /// are.
    /// </summary>
    public void ExpandItems(List<TonicTreeViewItem> itemsToExpand)
    {
        foreach(TonicTreeViewItem item in itemsToExpand)
        {
            if(item!=null)
            {

                TonicTreeViewItem currentItem = item;
                if(currentItem.view is TonicTreeViewExpandableItemView && !(currentItem.view as TonicTreeViewExpandableItemView).expanded)
                {
                    (currentItem.view as TonicTreeViewExpandableItemView).Expand();
                }
                while(GetItemParent(currentItem)!=null)
                {
                    currentItem = GetItemParent(currentItem);
                    if(currentItem.view is TonicTreeViewExpandableItemView && !(currentItem.view as TonicTreeViewExpandableItemView).expanded)
                    {
                        (currentItem.view as TonicTreeViewExpandableItemView).Expand();
                    }
                }

            }
        }
    }

    /// <summary>
    /// Collapses only the listed items; their ancestors and descendants keep their current state.
    /// </summary>
    public void CollapseItems(List<TonicTreeViewItem> itemsToCollapse)
    {
        foreach(TonicTreeViewItem item in itemsToCollapse)
        {
            if(item.view is TonicTreeViewExpandableItemView && (item.view as TonicTreeViewExpandableItemView).expanded)
            {
                (item.view as TonicTreeViewExpandableItemView).Collapse();
            }
        }
    }

    /// <summary>
    /// The external entry point: it raises no onSelectionChanged, and every item it adds is counted
    /// as direct.
    /// </summary>
    public void SetSelection(List<TonicTreeViewItem> selection)
    {
        SetSelection(selection,true);
    }

    /// <summary>
    /// While the registered set reports IndicationInProgress, the selection is handed to the set as
    /// a de-duplicated list of ISelectable, and local state is not touched here. Otherwise both
    /// differences against selectedItems are worked out before either is applied, and only a
    /// user-originated change is then reported.
    /// </summary>
    private void SetSelection(List<TonicTreeViewItem> selection, bool selectionChangeOriginatedExternally)
    {
        if(registeredSelectionSet!=null &&registeredSelectionSet.IndicationInProgress )
        {
            List<ISelectable> newSelection = new List<ISelectable>();
            foreach(TonicTreeViewItem item in selection)
            {
                ISelectable selectable = item.data.GetSelectable();
                if(selectable !=null && !newSelection.Contains(selectable))
                {
                    newSelection.Add(selectable);
                }
            }

            registeredSelectionSet.SetSelection(newSelection);
        }
        else
        {
            // Snapshot taken before any change, for the old-selection argument of the event.
            List<TonicTreeViewItem> oldSelectionList = GetCurrentSelectionAsNewList();

            List<TonicTreeViewItem> unselectList = new List<TonicTreeViewItem>();
            foreach(TonicTreeViewItem item in selectedItems)
            {
                if(!selection.Contains(item))
                {
                    unselectList.Add(item);
                }
            }

            List<TonicTreeViewItem> selectList = new List<TonicTreeViewItem>();
            foreach(TonicTreeViewItem item in selection)
            {
                if(!selectedItems.Contains(item))
                {
                    selectList.Add(item);
                }
            }

            foreach(TonicTreeViewItem item in unselectList)
            {
                if(selectedItems.Contains(item))
                {
                    selectedItems.Remove(item);
                    item.view.selection.SetUnselected(true);
                }

                // An unselected item also stops being direct and stops being the pivot, so later
                // shift ranges cannot anchor on it.
                if(directSelectedItems.Contains(item))
                {
                    directSelectedItems.Remove(item);
                }

                if(pivotSelection == item)
                {
                    pivotSelection = null;
                }
            }

            foreach(TonicTreeViewItem item in selectList)
            {
                if(!selectedItems.Contains(item))
                {
                    selectedItems.Add(item);
                    item.view.selection.SetSelected(true);
                }
                // Items added from outside count as directly chosen, so a later shift-click range
                // keeps them.
                if(selectionChangeOriginatedExternally)
                {
                    if(!directSelectedItems.Contains(item))
                    {
                        directSelectedItems.Add(item);
                    }
                }
                
            }

            if(!selectionChangeOriginatedExternally)
            {
                NotifySelectionChanged(selectedItems, oldSelectionList);
            }
        }
        
    }

    /// <summary>
    /// Removes the given items from the selection as an external change, with no
    /// onSelectionChanged.
    /// </summary>
    public void RemoveSelection(List<TonicTreeViewItem> itemsToRemove)
    {

        List<TonicTreeViewItem> oldSelectionList = GetCurrentSelectionAsNewList();
        foreach(TonicTreeViewItem item in itemsToRemove)
        {
            if(oldSelectionList.Contains(item))
            {

                oldSelectionList.Remove(item);
            }
        }

        SetSelection(oldSelectionList, true);
    }

    /// <summary>
    /// Adds the given items to the selection as an external change; each added item becomes direct.
    /// </summary>
    public void AddSelection(List<TonicTreeViewItem> itemsToAdd)
    {

        List<TonicTreeViewItem> oldSelectionList = GetCurrentSelectionAsNewList();
        foreach(TonicTreeViewItem item in itemsToAdd)
        {
            if(!oldSelectionList.Contains(item))
            {

                oldSelectionList.Add(item);
            }
        }
        SetSelection(oldSelectionList, true);
    }

    /// <summary>
    /// Clears the selection as an external change, while ClearSelectionViaViewportClick below does
    /// the same as a user change and can raise onSelectionChanged.
    /// </summary>
    public void ClearSelection()
    {
       SetSelection(new List<TonicTreeViewItem>());
    }

    public void ClearSelectionViaViewportClick()
    {

        SetSelection(new List<TonicTreeViewItem>(), false);
    }

    /// <summary>
    /// Returns a copy so later changes to selectedItems leave callers' snapshots as they were.
    /// </summary>
    List<TonicTreeViewItem> GetCurrentSelectionAsNewList()
    {
        List<TonicTreeViewItem> currentSelection = new List<TonicTreeViewItem>();
        currentSelection.AddRange(this.selectedItems);
        return currentSelection;
    }

    /// <summary>
    /// Maps the set's full selection back to tree items by their selectables; every item that
    /// shares a selected selectable gets selected. It goes through the external SetSelection, so no
    /// onSelectionChanged is raised from here.
    /// </summary>
    void OnSelectionSetSelectionChanged(List<ISelectable> selectedItems, List<ISelectable> newlySelected, List<ISelectable> unselected )
    {
        List<TonicTreeViewItem> newTreeItems = new List<TonicTreeViewItem>();
        foreach(TonicTreeViewItem item in GetAllItemsInOrderedList())
        {
            ISelectable selectable = item.data.GetSelectable();
            if(selectedItems.Contains(selectable))
            {
                if(!newTreeItems.Contains(item))
                {
                    newTreeItems.Add(item);
                }
            }
        }

        SetSelection(newTreeItems);
    }


    /// <summary>
    /// Does nothing when the selection holds the same items as before, in any order. Otherwise it
    /// pushes the new selectables to the registered set. The tree's own event is held back while
    /// that set is indicating.
    /// </summary>
    protected void NotifySelectionChanged(List<TonicTreeViewItem> newSelection, List<TonicTreeViewItem> oldSelection)
    {
        if(SelectionIsEquivilent(newSelection, oldSelection))
        {
            return;
        }
        List<ISelectable> selectablenewSelection = new List<ISelectable>();

        foreach(TonicTreeViewItem item in newSelection)
        {
            ISelectable selectable = item.data.GetSelectable();
            if(selectable!=null && !selectablenewSelection.Contains(selectable))
            {
                selectablenewSelection.Add(selectable);
            }
        }

        bool notifyEvent = true;

        if(registeredSelectionSet!=null)
        {
            if(registeredSelectionSet.IndicationInProgress)
            {
                notifyEvent = false;
            }

            registeredSelectionSet.SetSelection(selectablenewSelection);
        }
        if(onSelectionChanged!=null && notifyEvent)
        {
            onSelectionChanged.Invoke(newSelection, oldSelection);
        }
    }

    /// <summary>
    /// Order-insensitive check by count and then containment; for example, [A,B] and [B,A] count as
    /// equivalent.
    /// </summary>
    bool SelectionIsEquivilent(List<TonicTreeViewItem> newSelection, List<TonicTreeViewItem> oldSelection)
    {
        if(newSelection.Count != oldSelection.Count)
        {
            return false;
        }

        foreach(TonicTreeViewItem item in newSelection)
        {
            if(!oldSelection.Contains(item))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// One move record: a null parent means the top level. oldIndex is the position before removal,
    /// and newIndex is the position in the new parent's list or in TopLevelItems after insertion.
    /// </summary>
    public class TreeViewHierarchyChange
    {
        public TonicTreeViewItem item;
        public TonicTreeViewItem newParent;
        public TonicTreeViewItem oldParent;
        public int newIndex;
        public int oldIndex;

        public TreeViewHierarchyChange(TonicTreeViewItem item, TonicTreeViewItem newParent, TonicTreeViewItem oldParent, int newIndex, int oldIndex)
        {
            this.item = item;
            this.newParent = newParent;
            this.oldParent = oldParent;
            this.newIndex = newIndex;
            this.oldIndex = oldIndex;
        }
    }
}
