/// <summary>
/// Supplied by the caller in TonicTreeView.Configure; makes a row view for an item's data.
/// </summary>
public interface ITreeViewViewProvider
{
    TonicTreeViewItemView CreateViewForItem(ITreeViewItemData itemData);
}
