using UnityEngine;
using UnityEngine.UI;

public class ClassStatsPanelManager : MonoBehaviour
{

    public Text[] winsPercentageTexts;
    public Image[] winsCircleFill;

    public Text[] accuracyPercentageTexts;
    public Image[] accuracyCircleFill;

    public Text[] battlesCountersTexts;
    public Text[] killsCountersTexts;
    public Text[] kDRatioTexts;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// winsP is a 0..1 fraction: 0.42 shows "42%" and fills the circle 42%.
    /// </summary>
    public void setWinsPercentage(int classIndex, float winsP)
    {
        Debug.Log("class " + classIndex + " wins percentage " + winsP);
        winsPercentageTexts[classIndex].text = Mathf.RoundToInt(winsP * 100).ToString() + "%";
        winsCircleFill[classIndex].fillAmount = winsP;
    }

    public void setAccuracyPercentage(int classIndex, float accuracyP)
    {
        Debug.Log("class " + classIndex + " accuracy percentage " + accuracyP);
        // Unlike wins, accuracy arrives as a 0..100 percentage (the mean of the matches'
        // accuracy), so the text shows it as it is and only the fill is scaled to 0..1.
        accuracyPercentageTexts[classIndex].text = Mathf.RoundToInt(accuracyP).ToString() + "%";
        accuracyCircleFill[classIndex].fillAmount = accuracyP / 100;
    }

    public void setBattlesCount(int classIndex, string battles)
    {
        battlesCountersTexts[classIndex].text = battles;
    }

    public void setKillsCount(int classIndex, string kills)
    {

        killsCountersTexts[classIndex].text = kills;
    }

    public void setKDRatio(int classIndex, float kd)
    {
        // One decimal place, e.g. 1.25 shows as "1.3" under standard rounding.
        kDRatioTexts[classIndex].text = kd.ToString("0.0");
    }
}
