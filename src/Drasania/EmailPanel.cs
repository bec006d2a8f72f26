namespace DrasaNia
{
	/// <summary>The menu's prompt for the e-mail a forgotten password's mail goes to.</summary>
	public class EmailPanel : MainMenuBehaviour
	{
		public UIInput emailInput;

		public void SubmitData()
		{
			var emailValidator = new EmailValidator(MainMenuManager.ShowErrorMessage, "Email");
			if (emailValidator.Validate(emailInput.value))
			{
				WWWManager.SendForgotPassword(emailInput.value);
			}
		}
	}
}
