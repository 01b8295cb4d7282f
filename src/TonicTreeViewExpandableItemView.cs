/*
 * A tree row that can show its children under a container, switching between expanded and
 * collapsed icons and showing or hiding that container. It redraws when its item raises
 * child-added, child-removed or reparented, and drops those listeners in HandleDestroy. Holding
 * Alt while expanding or collapsing repeats the action through the expandable descendants. On top
 * of the base drop hints it adds an insert hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class TonicTreeViewExpandableItemView : TonicTreeViewItemView
{
    public Transform childrenTranformParent;
    public GameObject expandedImage;
    public GameObject collapsedImage;
    public bool expanded;
    public Image insertImage;
    
    public override void Configure(TonicTreeViewItem item)
    {
        base.Configure(item);
        
        // Each Configure call adds one set of subscriptions, and HandleDestroy removes one set.
        this.item.OnChildAdded += RedrawExpansionState;
        this.item.OnChildRemoved += RedrawExpansionState;
        this.item.OnReparented += RedrawExpansionState;
    }

    public virtual void Expand()
    {
        // The flag is set before recursing, so the redraw at the end shows the new state; each
        // child redraws inside its own Expand.
        expanded = true;
        
        //Expand children if modifier keys are down
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            // Recursion goes through each child's Expand, which checks Alt again, and stops at
            // children whose views are not expandable.
            foreach (TonicTreeViewItem itemChild in item.children)
            {
                if (itemChild.view is TonicTreeViewExpandableItemView)
                    (itemChild.view as TonicTreeViewExpandableItemView).Expand();
            }
        }
        
        RedrawExpansionState();
    }

    public virtual void Collapse()
    {
        expanded = false;

        // Here the row redraws before its children, the reverse of Expand; each redraw reads only
        // its own row's state.
        RedrawExpansionState();
        
        //Collapse children if modifier keys are down
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            foreach (TonicTreeViewItem itemChild in item.children)
            {
                if (itemChild.view is TonicTreeViewExpandableItemView)
                    (itemChild.view as TonicTreeViewExpandableItemView).Collapse();
            }
        }
    }

    public override void HandleDestroy()
    {
        base.HandleDestroy();

        // The null check covers a view whose Configure never ran.
        if (item != null)
        {
            item.OnChildAdded -= RedrawExpansionState;
            item.OnChildRemoved -= RedrawExpansionState;
            item.OnReparented -= RedrawExpansionState;
        }
    }

    protected override void InitializeDataView()
    {
        base.InitializeDataView();
        
        RedrawExpansionState();
    }

    public virtual void RedrawExpansionState()
    {
        // A row with no children hides both icons and the container whatever expanded says, so
        // expanded can stay true while nothing is shown.
        if(item.children.Count == 0)
        {
            expandedImage.gameObject.SetActive(false);
            collapsedImage.gameObject.SetActive(false);
            childrenTranformParent.gameObject.SetActive(false);
            return;
        }

        if(expanded)
        {
            expandedImage.gameObject.SetActive(true);
            collapsedImage.gameObject.SetActive(false);
            childrenTranformParent.gameObject.SetActive(true);
        }
        else
        {
            expandedImage.gameObject.SetActive(false);
            collapsedImage.gameObject.SetActive(true);   
            childrenTranformParent.gameObject.SetActive(false);
        }
    }

    public override void ShowDragHint(DragState dragState)
    {
        GameObject activeImage = null;
        // For None, activeImage stays null and all three hints are turned off.
        switch(dragState)
        {
            case DragState.Above:
                activeImage = siblingAboveImage.gameObject;
                break;
            case DragState.Below:
                activeImage = siblingBelowImage.gameObject;
                break;
            case DragState.Insert:
                activeImage = insertImage.gameObject;
                break;
        }

        // Comparing against the chosen image leaves at most one hint active.
        siblingAboveImage.gameObject.SetActive(activeImage == siblingAboveImage.gameObject);
        siblingBelowImage.gameObject.SetActive(activeImage == siblingBelowImage.gameObject);
        insertImage.gameObject.SetActive(activeImage == insertImage.gameObject);
    }
}
