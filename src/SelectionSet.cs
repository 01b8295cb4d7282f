using System;
using System.Collections.Generic;
using JalveVio.Core.Events;
using JalveVio.Core.UI;

/// <summary>
/// The current selection of ISelectables, shared by the views that show it. During an indication
/// views only forward their requests here; ending it raises what changed since it began, so they
/// catch up.
/// </summary>
public class SelectionSet
{
    public Action<List<ISelectable>, List<ISelectable>, List<ISelectable>> onSelectionChanged;

    public bool IndicationInProgress { get; private set; }

    List<ISelectable> selected = new List<ISelectable>();
    List<ISelectable> selectedAtIndicationStart = new List<ISelectable>();

    /// <summary>
    /// Replaces the selection. An unchanged selection raises nothing, so a view that answers the
    /// event by setting the same selection again does not recurse.
    /// </summary>
    public void SetSelection(List<ISelectable> newSelection)
    {
        List<ISelectable> oldSelection = selected;
        selected = new List<ISelectable>(newSelection);
        RaiseChanges(oldSelection);
    }

    public void BeginIndication()
    {
        IndicationInProgress = true;
        selectedAtIndicationStart = new List<ISelectable>(selected);
        if (EventsManager.Instance != null)
        {
            EventsManager.Instance.SendEvent(new UIEvent_BeginIndication(this));
        }
    }

    public void EndIndication()
    {
        IndicationInProgress = false;
        if (EventsManager.Instance != null)
        {
            EventsManager.Instance.SendEvent(new UIEvent_EndIndication(this));
        }
        RaiseChanges(selectedAtIndicationStart);
    }

    void RaiseChanges(List<ISelectable> oldSelection)
    {
        List<ISelectable> newlySelected = selected.FindAll(selectable => !oldSelection.Contains(selectable));
        List<ISelectable> unselected = oldSelection.FindAll(selectable => !selected.Contains(selectable));
        if ((newlySelected.Count > 0 || unselected.Count > 0) && onSelectionChanged != null)
        {
            onSelectionChanged(new List<ISelectable>(selected), newlySelected, unselected);
        }
    }
}
