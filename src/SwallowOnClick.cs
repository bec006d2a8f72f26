/*
 * Click handler whose only effect is a GUI console log entry.
 */
using UnityEngine;
using DrasaNia;

public class SwallowOnClick : GameBehaviour
{
    public void OnClick()
    {
        Console.Log(ConsoleMessageType.GUI, "OnClick swallow");
    }
}
