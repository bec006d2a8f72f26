// Stand-in for NGUI's UIInput: an input field's text.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string value { get; set; } = "";
}
