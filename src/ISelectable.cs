/// <summary>
/// Marker for anything that can be part of a SelectionSet; tree view item data returns one.
/// </summary>
public interface ISelectable
{
}
