/*
 * Dims every class logo and label to lowLightColor, then brightens the pair at the given index,
 * which must be valid in both arrays; ClassesScrollRect calls it when a snap finishes, and Start
 * selects Assault.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ClassesStatsLogoManager : MonoBehaviour {

	public Image[] classLogos;
	public Text[] classTexts;

	public Color highLightColor = new Color(1,1,1);
	public Color lowLightColor = new Color(0.4f,0.4f,0.4f);

	private void Start() {
		HighLightClassLogo((int)ClassesScrollRect.GameClasses.Assault);
	}

	private void Update() {

	}

	public void HighLightClassLogo(int gameClass) {
		for (int i = 0; i < classLogos.Length; i++) {
			classLogos[i].color = lowLightColor;
		}
		for (int i = 0; i < classTexts.Length; i++) {
			classTexts[i].color = lowLightColor;
		}

		classTexts[gameClass].color = highLightColor;
		classLogos[gameClass].color = highLightColor;
	}
}
