/*
 * Base view for one tree row. Configure binds a data item, calls InitializeDataView so subclasses
 * can fill in content, and marks the row as shown. The view switches drop hints above and below
 * the row, passes the selectable flag to its click handler, hides or shows itself, and removes
 * itself by moving under a graveyard and being destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TonicTreeViewItemView : MonoBehaviour
{
    public TonicTreeViewItem item;
    public TonicTreeView treeView;
    public TonicTreeViewSelection selection;
    public Image siblingBelowImage;
    public Image siblingAboveImage;
    public TonicTreeViewClickHandler clickHandler;
    public Transform graveyard;

    public bool IsHidden { get; private set; }
    
    public virtual void Configure(TonicTreeViewItem item)
    {
        this.item = item;

        InitializeDataView();

        IsHidden = false;
    }

    public virtual void HandleDestroy()
    {
    }
    
    protected virtual void InitializeDataView()
    {
    }

    public virtual void SetSelectable(bool selectable)
    {
        // clickHandler must be set; while false it drops every pointer event for this row.
        clickHandler.selectable = selectable;
        UpdateViewSelectable(selectable);
    }
        
    protected virtual void UpdateViewSelectable(bool selectable)
    {
        
    }

    public virtual void ShowDragHint(DragState dragState)
    {
        // Either hint image may be unassigned, hence the null checks; Insert and None leave
        // activeImage null, so both hints turn off.
        GameObject activeImage = null;
        switch(dragState)
        {
            case DragState.Above:
                activeImage = siblingAboveImage != null ? siblingAboveImage.gameObject : null;
                break;
            case DragState.Below:
                activeImage = siblingBelowImage != null ? siblingBelowImage.gameObject : null;
                break;
        }

        // If only one hint image is assigned, neither is changed.
        if(siblingAboveImage != null && siblingBelowImage != null)
        {
            siblingAboveImage.gameObject.SetActive(activeImage == siblingAboveImage.gameObject);
            siblingBelowImage.gameObject.SetActive(activeImage == siblingBelowImage.gameObject);
        }
    }

    public virtual void RemoveSelf()
    {
        // Reparenting first takes the row out of its parent's layout right away, because Destroy
        // only takes effect at the end of the frame.
        transform.SetParent(graveyard);
        Destroy(gameObject);
    }

    public virtual void Hide()
    {
        // IsHidden records this call on its own, apart from the GameObject's active state.
        IsHidden = true;
        gameObject.SetActive(false);
    }

    public virtual void Show()
    {
        IsHidden = false;
        gameObject.SetActive(true);
    }

    public enum DragState
    {
        Insert,
        Above,
        Below,
        None
    }
}
