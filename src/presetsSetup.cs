/*
 * Copies one stored preset's three byte values into the three input fields as decimal text. The
 * dropdown handler passes the selected option index straight through as the preset index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class presetsSetup : MonoBehaviour
{

    public InputField[] inputs; //order: pid, gid, tid

    [Serializable]
    public struct setup
    {
        public byte pid;
        public byte gid;
        public byte tid;
    }

    public setup[] preset;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setPreset(int i)
    {
        // i must be a valid index into preset, and inputs needs at least three fields.
        inputs[0].text = preset[i].pid.ToString();
        inputs[1].text = preset[i].gid.ToString();
        inputs[2].text = preset[i].tid.ToString();

    }

    void myDropdownValueChangedHandler(Dropdown target)
    {
        Debug.Log("selected: " + target.value);
        setPreset(target.value);
    }
}
