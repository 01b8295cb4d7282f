/// <summary>
/// The caller's data behind one TonicTreeViewItem.
/// </summary>
public interface ITreeViewItemData
{
    bool IsEquivilent(ITreeViewItemData other);
    bool CanBeParent();
    bool CanReorder();
    ISelectable GetSelectable();
}
