/*
 * Builds the tree view scene for the demo and supplies its item data and row views. ExampleItem is
 * the data behind one row, identified by name alone, and is also its own selectable.
 * ExampleViewProvider clones one of two row templates per item, choosing the expandable one for
 * items that can be parents, then fills the references and label text of the clone.
 * TreeScene.Build lays out the viewport, the content column and the templates, and passes the
 * provider to TonicTreeView.Configure. Point, ExpandButton and Item turn names into screen points
 * for the scripted input, while Describe and Names turn the tree's state into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalveVio.Core.CoreAnimation;
using JalveVio.Core.Transitionable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's data behind a tree row; it is its own selectable.
/// </summary>
public class ExampleItem : ITreeViewItemData, ISelectable
{
    public string name;
    public bool canBeParent;
    /// <summary>
    /// The only field with a default: items can be reordered unless a caller turns this off.
    /// </summary>
    public bool canReorder = true;

    public ExampleItem(string name, bool canBeParent = false)
    {
        this.name = name;
        this.canBeParent = canBeParent;
    }

    /// <summary>
    /// The comparison is by name with ordinal ==, so a new ExampleItem("Fruits") is equivalent to
    /// the one in the tree, "fruits" is not, and no other ITreeViewItemData type ever is.
    /// </summary>
    public bool IsEquivilent(ITreeViewItemData other) { return other is ExampleItem item && item.name == name; }
    public bool CanBeParent() { return canBeParent; }
    public bool CanReorder() { return canReorder; }
    /// <summary>
    /// ExampleItem does not override Equals, so a List&lt;ISelectable&gt; such as the one in
    /// SelectionSet finds this object by reference, and a same-named copy would not match there.
    /// </summary>
    public ISelectable GetSelectable() { return this; }
    /// <summary>
    /// The name serves both as the row's label text and as the printed text in Describe, Names and
    /// the demo's change messages.
    /// </summary>
    public override string ToString() { return name; }
}

/// <summary>
/// Makes row views from two templates, a plain row and an expandable one, and sets the references
/// the tree does not set.
/// </summary>
public class ExampleViewProvider : ITreeViewViewProvider
{
    public TonicTreeView treeView;
    public TonicTreeViewItemView rowTemplate;
    public TonicTreeViewExpandableItemView expandableTemplate;
    /// <summary>
    /// An inactive root object made by Build, handed to every view this provider creates.
    /// </summary>
    public Transform graveyard;

    public TonicTreeViewItemView CreateViewForItem(ITreeViewItemData itemData)
    {
        // Instantiate with no parent makes a root clone. The template is active itself and only
        // its parent is inactive, so the clone comes out active.
        TonicTreeViewItemView view = UnityEngine.Object.Instantiate(itemData.CanBeParent() ? expandableTemplate : rowTemplate);
        view.treeView = treeView;
        view.clickHandler.treeView = treeView;
        view.graveyard = graveyard;
        // In an expandable clone the first label found is the one in Header, because Header is
        // created before Children and Children starts empty.
        view.GetComponentInChildren<TextMeshProUGUI>().text = itemData.ToString();
        return view;
    }
}

/// <summary>
/// A tree view in its viewport, as a scene holds it: 400 x 900 pixels with its top at y 1000, rows
/// 30 pixels high under 10 pixels of padding.
/// </summary>
public static class TreeScene
{
    /// <summary>
    /// selectionSet is passed straight to Configure and may be null.
    /// </summary>
    public static TonicTreeView Build(Canvas canvas, SelectionSet selectionSet = null)
    {
        // The centre is (300, 550) and the size 400 x 900, so the viewport spans x 100 to 500 and
        // y 100 to 1000 on the screen.
        GameObject viewport = SceneBuilder.Create("Viewport", canvas.transform, new Rect(300, 550, 400, 900), typeof(Image));
        TonicTreeView treeView = viewport.AddComponent<TonicTreeView>();
        viewport.AddComponent<TonicTreeViewViewport>().treeView = treeView;
        GameObject content = SceneBuilder.Create("Content", viewport.transform, typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
        RectTransform contentRect = (RectTransform)content.transform;
        // anchorMax stays (1, 1) from Create, so the content stretches across the width along the
        // top edge. With its pivot at the top, the height set by the ContentSizeFitter grows
        // downward from y 1000.
        contentRect.anchorMin = new Vector2(0, 1);
        contentRect.pivot = new Vector2(0.5f, 1);
        // With 10 pixels of top padding and 30 pixel rows, the first row spans y 990 to 960 and
        // the second 960 to 930.
        content.GetComponent<VerticalLayoutGroup>().padding = new RectOffset { top = 10, bottom = 10 };
        // The bottom-drop hint sits under the viewport, not under the content, so the row layout
        // does not place it.
        GameObject placeBottom = Hint("PlaceBottom", viewport.transform);
        Host.SetField(treeView, "topLevelParent", content.transform);
        Host.SetField(treeView, "contentLayoutGroup", content.GetComponent<VerticalLayoutGroup>());
        Host.SetField(treeView, "sizeFitter", content.GetComponent<ContentSizeFitter>());
        Host.SetField(treeView, "placeBottomImage", placeBottom);
        GameObject graveyard = new GameObject("Graveyard");
        graveyard.SetActive(false);

        GameObject templates = new GameObject("RowTemplates");
        // The templates stay under an inactive parent, so they neither wake nor draw. Only the
        // clones made by the provider do.
        templates.SetActive(false);
        ExampleViewProvider provider = new ExampleViewProvider { treeView = treeView, graveyard = graveyard.transform };
        GameObject row = Row("Row", templates.transform, out TonicTreeViewSelection rowSelection);
        provider.rowTemplate = row.AddComponent<TonicTreeViewItemView>();
        Wire(provider.rowTemplate, row, rowSelection);

        // An expandable row is a column of its Header and a Children container. The Header, not
        // this root, is wired as the row, so the click handler, highlight and drop hints live on
        // it.
        GameObject expandable = SceneBuilder.Create("ExpandableRow", templates.transform, typeof(VerticalLayoutGroup));
        TonicTreeViewExpandableItemView expandableView = expandable.AddComponent<TonicTreeViewExpandableItemView>();
        GameObject header = Row("Header", expandable.transform, out TonicTreeViewSelection headerSelection);
        Wire(expandableView, header, headerSelection);
        // Each button leaves the state it shows: the Expanded image calls Collapse and the
        // Collapsed one calls Expand.
        expandableView.expandedImage = Toggle("Expanded", header.transform, expandableView, "Collapse");
        expandableView.collapsedImage = Toggle("Collapsed", header.transform, expandableView, "Expand");
        expandableView.insertImage = Hint("Insert", header.transform).GetComponent<Image>();
        GameObject children = SceneBuilder.Create("Children", expandable.transform, typeof(VerticalLayoutGroup));
        // The 20 pixel left padding is what indents children one level under their parent.
        children.GetComponent<VerticalLayoutGroup>().padding = new RectOffset { left = 20 };
        expandableView.childrenTranformParent = children.transform;
        provider.expandableTemplate = expandableView;

        // Configure comes last, so the provider already has both templates when the tree first
        // asks it for a view.
        treeView.Configure(provider, selectionSet);
        return treeView;
    }

    /// <summary>A 30 pixel row with its click handler, its highlight and its label.</summary>
    static GameObject Row(string name, Transform parent, out TonicTreeViewSelection selection)
    {
        // The Image gives the row a raycast target, so pointer events on the row reach the
        // TonicTreeViewClickHandler beside it.
        GameObject row = SceneBuilder.Create(name, parent, typeof(Image), typeof(TonicTreeViewClickHandler));
        ((RectTransform)row.transform).sizeDelta = new Vector2(0, 30);
        GameObject highlight = SceneBuilder.Create("Selection", row.transform, typeof(CanvasGroup));
        // The highlight starts hidden, and its fade lasts 0.1 seconds each way because the outro
        // plays the intro in reverse.
        highlight.SetActive(false);
        DirtyCoreTweenAlpha fade = highlight.AddComponent<DirtyCoreTweenAlpha>();
        Host.SetField(fade, "canvasGroup", highlight.GetComponent<CanvasGroup>());
        Host.SetField(fade, "duration", 0.1f);
        TweenedTransitionableObject transition = highlight.AddComponent<TweenedTransitionableObject>();
        Host.SetField(transition, "introTweeners", new DirtyCoreTweener[] { fade });
        Host.SetField(transition, "outroIsReverseIntro", true);
        selection = highlight.AddComponent<TonicTreeViewSelection>();
        selection.transition = transition;
        selection.targetTransform = (RectTransform)row.transform;
        // TextMeshProUGUI is a Graphic too. Turning its raycast target off lets clicks on the text
        // fall through to the row's Image.
        SceneBuilder.Create("Label", row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().raycastTarget = false;
        return row;
    }

    static void Wire(TonicTreeViewItemView view, GameObject row, TonicTreeViewSelection selection)
    {
        view.clickHandler = row.GetComponent<TonicTreeViewClickHandler>();
        // The click handler and the view point at each other.
        view.clickHandler.view = view;
        view.selection = selection;
        view.siblingAboveImage = Hint("Above", row.transform).GetComponent<Image>();
        view.siblingBelowImage = Hint("Below", row.transform).GetComponent<Image>();
    }

    /// <summary>A drag hint image, hidden, that takes no clicks.</summary>
    static GameObject Hint(string name, Transform parent)
    {
        GameObject hint = SceneBuilder.Create(name, parent, typeof(Image));
        // A hint shown during a drag takes no clicks, so the row under the pointer stays hit.
        hint.GetComponent<Image>().raycastTarget = false;
        hint.SetActive(false);
        return hint;
    }

    /// <summary>A 20 pixel button at the right end of a row that calls the view's method.</summary>
    static GameObject Toggle(string name, Transform row, TonicTreeViewExpandableItemView view, string method)
    {
        GameObject toggle = SceneBuilder.Create(name, row, typeof(Image), typeof(Button));
        RectTransform rect = (RectTransform)toggle.transform;
        rect.anchorMin = rect.anchorMax = new Vector2(1, 0.5f);
        rect.sizeDelta = new Vector2(20, 20);
        // Anchored at the middle of the right edge and moved 15 pixels left, the 20 pixel button
        // spans 25 to 5 pixels in from the row's right edge.
        rect.anchoredPosition = new Vector2(-15, 0);
        toggle.GetComponent<Button>().onClick.AddPersistentListener(view, method);
        return toggle;
    }

    /// <summary>A screen point on the item's row, at a fraction of its height from the top.</summary>
    public static Vector2 Point(TonicTreeViewItem item, float fromTop = 0.5f)
    {
        // The click handler sits on the row object, so for an expandable item this is the Header,
        // not the whole block with its children.
        RectTransform row = (RectTransform)item.view.clickHandler.transform;
        // rect.y is the local bottom edge. For a 30 pixel row with a centred pivot, rect.y is -15,
        // so fromTop 0.5 gives y 0, the centre, and fromTop 0.2 gives -15 + 24 = 9, six pixels
        // below the top. On an overlay canvas the world point is in screen pixels.
        return row.TransformPoint(new Vector3(0, row.rect.y + row.rect.height * (1 - fromTop)));
    }

    /// <summary>The expand or collapse button of an expandable row.</summary>
    public static Vector2 ExpandButton(TonicTreeViewItem item)
    {
        TonicTreeViewExpandableItemView view = (TonicTreeViewExpandableItemView)item.view;
        // The point is the pivot of whichever button is showing, which is the centre of the 20
        // pixel square.
        return (view.expanded ? view.expandedImage : view.collapsedImage).transform.position;
    }

    public static TonicTreeViewItem Item(TonicTreeView treeView, string name)
    {
        // Lookup by a fresh item relies on IsEquivilent matching names.
        return treeView.GetItem(new ExampleItem(name));
    }

    /// <summary>The visible rows from the top, indented by depth; selected ones starred, expanded parents marked.</summary>
    public static string Describe(TonicTreeView treeView)
    {
        // Only rows left by PruneHiddenItems are described, so children of a collapsed parent do
        // not appear.
        return string.Join(", ", treeView.PruneHiddenItems(treeView.GetAllItemsInOrderedList()).Select(item =>
        {
            int depth = 0;
            // Depth counts the steps up to the top level: Fruits is 0 and Apple 1, so Apple prints
            // as ">Apple".
            for (TonicTreeViewItem parent = treeView.GetItemParent(item); parent != null; parent = treeView.GetItemParent(parent)) { depth++; }
            // Only an expandable row with children gets a mark. Fruits collapsed prints " [+]",
            // while an empty Vegetables prints none.
            string mark = item.view is TonicTreeViewExpandableItemView expandable && item.children.Count > 0 ? (expandable.expanded ? " [-]" : " [+]") : "";
            return new string('>', depth) + item.data + mark + (treeView.selectedItems.Contains(item) ? "*" : "");
        }));
    }

    public static string Names(IEnumerable<TonicTreeViewItem> items)
    {
        return "[" + string.Join(", ", items.Select(i => i.data.ToString())) + "]";
    }
}
