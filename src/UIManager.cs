/*
 * An empty singleton with no members beyond its base class.
 */
using UnityEngine;

public class UIManager : IZSingleton<UIManager>
{
}
