/*
 * Forwards clicks, enters and exits on the tree view's viewport to the tree view; a click clears
 * the selection when the flag allows it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TonicTreeViewViewport : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public TonicTreeView treeView;
    /// <summary>
    /// When false, clicks are ignored but enter and exit are still forwarded.
    /// </summary>
    public bool clearSelectionOnEmptyClick = true;
    
    public void OnPointerClick(PointerEventData eventData)
    {
        if(clearSelectionOnEmptyClick)
            treeView.ClearSelectionViaViewportClick();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        treeView.HandleViewportEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        treeView.HandleViewportExit();
    }
}
