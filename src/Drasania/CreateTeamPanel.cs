namespace DrasaNia
{
	/// <summary>
	/// The panel where a player founds a team of their faction: its name, a description and an
	/// avatar; the server makes the team where the player is.
	/// </summary>
	public class CreateTeamPanel : GameBehaviour
	{
		public UIInput teamNameInput;
		public UIInput teamDescriptionInput;
		public string selectedAvatarName;

		public void Init(Faction faction)
		{
			GetComponent<FactionLookSetter>().UpdateFactionLook(faction);
			teamNameInput.value = string.Empty;
			teamDescriptionInput.value = string.Empty;
		}

		public void SelectAvatar(string avatarName)
		{
			selectedAvatarName = avatarName;
		}

		public void CreateTeam()
		{
			var nameValidator = new StringLengthValidator(GUIManager.ShowError, "Team name", 4, 100);
			if (nameValidator.Validate(teamNameInput.value))
			{
				WWWManager.CreateTeam(teamNameInput.value, teamDescriptionInput.value, selectedAvatarName);
			}
		}
	}
}
