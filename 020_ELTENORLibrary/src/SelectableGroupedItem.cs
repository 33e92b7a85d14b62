/*
 * Extends SelectableItem<T> with a group caption and a numeric group order, copies items together
 * with those fields, and supplies a comparer that sorts by group order and then by item text.
 */
namespace ELTENOR.Library
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary>
  /// Selectable item extended with a group text and a group order.
  /// </summary>
  public class SelectableGroupedItem<T> : SelectableItem<T>
  {
    #region Model

    private string _groupText;
    private int _groupOrder;

    /// <summary>
    /// The setters go through SetProperty, while the constructors assign the backing fields
    /// directly.
    /// </summary>
    public string GroupText { get { return _groupText; } set { SetProperty(ref _groupText, value); } }
    public int GroupOrder { get { return _groupOrder; } set { SetProperty(ref _groupOrder, value); } }
    #endregion

    #region Construction

    public SelectableGroupedItem () : base() { }

    public SelectableGroupedItem(string itemText, string groupText, int groupOrder, bool selected = false) : base(itemText, selected)
    {
      _groupText = groupText;
      _groupOrder = groupOrder;
    }

    public SelectableGroupedItem(string itemText, string groupText, int groupOrder, bool selected, T itemData) : base(itemText, selected, itemData)
    {
      _groupText = groupText;
      _groupOrder = groupOrder;
    }

    public SelectableGroupedItem(string itemText, string infoText, string groupText, int groupOrder, bool selected = false) : base(itemText, infoText, selected)
    {
      _groupText = groupText;
      _groupOrder = groupOrder;
    }

    public SelectableGroupedItem(string itemText, string infoText, string groupText, int groupOrder, bool selected, T itemData) : base(itemText, infoText, selected, itemData)
    {
      _groupText = groupText;
      _groupOrder = groupOrder;
    }
    /// <summary>
    /// Starts from the parameterless base constructor, then copies the given item's base state into
    /// this instance before setting the group fields.
    /// </summary>
    public SelectableGroupedItem(SelectableItem<T> item, string groupText, int groupOrder)
    {
      item.CopyTo(this);
      _groupText = groupText;
      _groupOrder = groupOrder;
    }

    /// <summary>
    /// Save constructor...
    /// </summary>
    public SelectableGroupedItem<T> Copy ()
    {
      var ret = new SelectableGroupedItem<T>();
      CopyTo(ret);
      return ret;
    }

    /// <summary>
    /// Copies the base state first, then GroupText and GroupOrder through their setters.
    /// </summary>
    public void CopyTo (SelectableGroupedItem<T> copyTo)
    {
      base.CopyTo(copyTo);
      copyTo.GroupText = GroupText;
      copyTo.GroupOrder = GroupOrder;
    }

    #endregion

    #region Methods

    #endregion
  }

  public class SelectableGroupedItemComparer<T> : IComparer<SelectableGroupedItem<T>>
  {
    public int Compare(SelectableGroupedItem<T> leftEntry, SelectableGroupedItem<T> rightEntry)
    {
      // A null on either side compares equal to everything, so nulls have no fixed position in a
      // sort.
      if (leftEntry == null || rightEntry == null) return (0);
      // A lower GroupOrder sorts first; for example, orders 1 and 2 give -1, which places the left
      // entry ahead.
      if (leftEntry.GroupOrder > rightEntry.GroupOrder) return 1;  // Group order first
      if (leftEntry.GroupOrder < rightEntry.GroupOrder) return -1;
      // Entries with the same group order are compared with CompareToNatural on ItemText.
      return leftEntry.ItemText.CompareToNatural(rightEntry.ItemText);    // Group order is order of group they were listed in the query as, not a real ordering consistent across groups
    }
  }

}
