/*
 * Sign-in form. Start limits the characters allowed in the email field, and Init blanks both
 * fields. SubmitData checks that the email contains '@' and that the password has 4 to 100
 * characters, then sends the credentials to the login request. A failed check shows its error
 * through the main menu and stops the submit.
 */
namespace DrasaNia
{
    public class SignInPanel : MainMenuBehaviour
    {
        public UIInput emailInput;
        public UIInput password1Input;

        public void Start()
        {
            emailInput.onValidate = GameText.ValidateLegalCharactersNoSpace;
        }

        public void Init()
        {
            emailInput.value = string.Empty;
            password1Input.value = string.Empty;
        }

        public void SubmitData()
        {
            var emailValidator = new EmailValidator(MainMenuManager.ShowErrorMessage, "Email");
            if (!emailValidator.Validate(emailInput.value))
            {
                return;
            }

            var passwordValidator = new StringLengthValidator(MainMenuManager.ShowErrorMessage, "Password", 4, 100);
            if (!passwordValidator.Validate(password1Input.value))
            {
                return;
            }
            
            var loginData = new LoginData
            {
                email = emailInput.value,
                password = password1Input.value
            };

            MainMenuBehaviour.WWWManager.LoginFromMenu(loginData);
        }
    }
}
