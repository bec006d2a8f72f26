// Stand-in for NGUI's UIInput: an input field holding the text typed into it. Each typed
// character goes through onValidate, as NGUI does, and is dropped when it answers '\0'.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public OnValidate onValidate;
    string text = "";

    public string value
    {
        get { return text; }
        set
        {
            string typed = "";
            foreach (char c in value ?? "")
            {
                char kept = onValidate == null ? c : onValidate(typed, typed.Length, c);
                if (kept != 0)
                    typed += kept;
            }
            text = typed;
        }
    }
}
