/*
 * Data node of the tree: it wraps an item data object, points to its row view and holds an ordered
 * list of child nodes. Adding or removing a child raises an event that expandable views use to
 * redraw, and removing a child also removes that child's view.
 */
using System.Collections.Generic;
using UnityEngine;

public class TonicTreeViewItem
{
    public ITreeViewItemData data;
    public TonicTreeViewItemView view;

    public List<TonicTreeViewItem> children = new List<TonicTreeViewItem>();

    public System.Action OnChildAdded;
    public System.Action OnChildRemoved;
    public System.Action OnReparented;
    
    public TonicTreeViewItem(ITreeViewItemData data)
    {
        this.data = data;
    }

    public void AddChild(TonicTreeViewItem item, int siblingIndex)
    {
        // Any index at or past the end appends, so index 5 with 3 children adds at index 3.
        if(siblingIndex >= children.Count)
            children.Add(item);
        else
            children.Insert(siblingIndex, item);

        if(OnChildAdded != null)
            OnChildAdded();
    }

    public bool CanBeParent()
    {
        return data.CanBeParent();
    }

    /// <summary>
    /// Depth-first pre-order: each child is followed by all of its descendants before the next
    /// sibling.
    /// </summary>
    public List<TonicTreeViewItem> GetAllChildItemsInOrderedList()
    {
        List<TonicTreeViewItem> returnList = new List<TonicTreeViewItem>();

        foreach(TonicTreeViewItem child in children)
        {
            returnList.Add(child);
            returnList.AddRange(child.GetAllChildItemsInOrderedList());
        }

        return returnList;
    }

    public void RemoveChild(TonicTreeViewItem item)
    {
        if(children.Contains(item))
        {
            children.Remove(item);
            // The child must have a view; that view is parented under the graveyard and destroyed.
            item.view.RemoveSelf();
            
            if(OnChildRemoved != null)
                OnChildRemoved();
        }
        else
        {
            UnityEngine.Debug.LogError("Attempting to remove a child from an item that doesn't have that object as a child");
        }
    }

    /// <summary>
    /// Changes no state itself; it only raises OnReparented.
    /// </summary>
    public void HandleReparented()
    {
        if(OnReparented != null)
            OnReparented();
    }
}
