// Stand-in for NGUI's UIColorPicker: the picked colour; current is the picker whose change is being told.
using UnityEngine;

public class UIColorPicker : MonoBehaviour
{
    public static UIColorPicker current;

    public Color value = Color.white;
}
