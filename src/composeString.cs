/*
 * Edits a byte array through a row of InputFields, one field per index, shows it as
 * colon-separated hex and hands it to an InceptorTestManager as either its config or its
 * shootConfig. Start reads each field's starting text and attaches change listeners. Each change
 * goes through updateByteAt, which stores the byte, rebuilds the string and assigns the array to
 * the target again.
 */
using UnityEngine;
using UnityEngine.UI;

public class composeString : MonoBehaviour
{
    public enum configType
    {
        CONFIG,
        SHOOT
    }

    public Text text;
    public byte[] bytes;
    public InputField[] inputs;
    public InputField results;
    public string result;
    public InceptorTestManager inceptor;

    public configType configuration;

    // Use this for initialization
    public void Start()
    {
        for (int i = 0; i < inputs.Length; i++)
        {
            // Copies of the loop values, so each listener captures its own index and field.
            int ii = i;
            InputField j = inputs[i];
            inputs[i].onValueChanged.AddListener(delegate { LockInput(j, ii); });
            byte value;
            // Text that does not parse or is out of range, such as "300", leaves value at 0.
            byte.TryParse(inputs[i].text, out value);
            updateByteAt(ii, value);
        }
    }

    void LockInput(InputField input, int index)
    {
        // An emptied field is ignored, so the byte keeps its last value.
        if (input.text.Length > 0)
        {
            Debug.Log(input.text + " has been entered in " + index);
            byte value;
            byte.TryParse(input.text, out value);
            updateByteAt(index, value);
        }
    }

    public void updateByteAt(int i, byte value)
    {
        // An index past the array's end stores nothing, but the string and the target are still
        // refreshed.
        if (i < bytes.Length)
        {
            bytes[i] = value;
        }
        bakeString();
        switch (configuration)
        {
            case configType.CONFIG:
                // Assigns the array reference itself, so later edits also change the target's
                // array.
                inceptor.config = bytes;
                break;
            case configType.SHOOT:
                inceptor.shootConfig = bytes;
                break;
        }
    }

    public void bakeString()
    {
        result = "";
        for (int i = 0; i < bytes.Length; i++)
        {
            // Two uppercase hex digits per byte, e.g. {10, 255} gives "0A:FF".
            result += bytes[i].ToString("X2");
            if (i != bytes.Length - 1)
            {
                result += ":";
            }
        }
        results.text = result;
    }
}
