/*
 * Each frame, mirrors the quick-match reservation state by showing one set of objects and hiding
 * the other. While a reservation holds, it also writes the reserving name into the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class toggleOnMatchReserved : MonoBehaviour
{
    public Text uname;

    public GameObject[] visibleIfReserved;
    public GameObject[] visibleIfNotReserved;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(IZSingleton<QuickMatchDataConnection>.Instance.quadKeyReserved)
        {
            foreach (GameObject g in visibleIfReserved)
                g.SetActive(true);

            foreach (GameObject g in visibleIfNotReserved)
                g.SetActive(false);

            // The label is updated only while reserved, so it keeps the last name shown after the
            // reservation ends.
            uname.text = IZSingleton<QuickMatchDataConnection>.Instance.quadKeyReservedBy;
        }
        else
        {
            foreach (GameObject g in visibleIfReserved)
                g.SetActive(false);

            foreach (GameObject g in visibleIfNotReserved)
                g.SetActive(true);
        }
    }
}
