namespace DrasaNia
{
	/// <summary>The HUD's bar of the player's name, level and experience towards the next level.</summary>
	public class ExperienceBar : GameBehaviour
	{
		public UILabel label;
		public UISlider bar;

		public void Init(string nickName, int experience, int experiencePerLevel, int level)
		{
			UpdateBarValue(nickName, experience, experiencePerLevel, level);
		}

		public void UpdateBarValue(string nickName, int experience, int experiencePerLevel, int level)
		{
			label.text = nickName + " Lv " + level;
			bar.value = experiencePerLevel > 0 ? (float)(experience % experiencePerLevel) / experiencePerLevel : 0;
		}
	}
}
