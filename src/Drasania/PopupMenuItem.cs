/*
 * Pairs a popup button's label, icon name and position with an action that ExecuteAction runs on a
 * given value.
 */
namespace DrasaNia
{
  using System;

  public class PopupMenuItem<T>
  {
    public PopupMenuItem(string label, string iconName, PopupButtonPosition pos, Action<T> action)
    {
      Label = label;
      IconName = iconName;
      position = pos;
      Action = action;
    }

    public string IconName { get; private set; }
    public string Label { get; private set; }
    public PopupButtonPosition position { get; private set; }
    public Action<T> Action { get; private set; }

    public void ExecuteAction(T area)
    {
      // A null action makes this throw NullReferenceException.
      Action.Invoke(area);
    }
  }
}
