namespace DrasaNia
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary>
  /// Settings for a popup menu,
  /// Functions as an <see cref="IEnumerable{T}" />
  /// </summary>
  [Serializable]
  public class PopupSettings<T> : IEnumerable<PopupMenuItem<T>>
  {
    //The menu items of a radial menu (circle shape)
    private List<PopupMenuItem<T>> menuItems;

    /// <summary>
    /// Starts empty, so enumerating before any Add yields no items.
    /// </summary>
    public PopupSettings()
    {
      menuItems = new List<PopupMenuItem<T>>();
    }

    //both of these are required by IEnumerable<T>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public void Add(PopupMenuItem<T> item)
    {
      // Items keep insertion order and duplicates are allowed, so each Add becomes another menu
      // entry.
      menuItems.Add(item);
    }

    public IEnumerator<PopupMenuItem<T>> GetEnumerator()
    {
      // Enumerates the live list, so adding items while iterating throws.
      return menuItems.GetEnumerator();
    }
  }
}
