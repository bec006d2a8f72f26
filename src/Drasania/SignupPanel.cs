/*
 * Signup form for email and for Facebook registration. Init applies the chosen faction's look,
 * stores the referral code and may prefill the fields from debug settings. Submitting validates
 * the nickname, email and password, then shows a terms message. Only if the terms are accepted is
 * a SignupData built, from the fields or from data supplied by Facebook, plus faction, location,
 * referral code and device id, and sent to the server. Declining only hides the message.
 */
using UnityEngine;

namespace DrasaNia
{
    public class SignupPanel : GameBehaviour
    {
        public UIInput emailInput;
        public UIInput nicknameInput;
        public UIInput password1Input;
        public UIInput password2Input;
        public UIInput referralCodeInput;

        /// <summary>
        /// Set in Init; both signup requests send this value, not the text of the referral input.
        /// </summary>
        private string referralCode;

        public void Start()
        {
            emailInput.onValidate = GameText.ValidateLegalCharactersNoSpace;
            nicknameInput.onValidate = GameText.ValidateLegalCharactersNoSpace;
        }

        public void Init(string referralCode, Faction faction)
        {
            GetComponent<FactionLookSetter>().UpdateFactionLook(faction);
            this.referralCode = referralCode;

            // Debug autofill builds signup data for the player's current location and copies its
            // single password into both password fields.
            if (GameManager.debugSettings.autoFillSignIn)
            {
                var autofill = GameManager.debugSettings.defaultSignup.GetSignupData(GameManager.GetPlayerGeoLocation());

                nicknameInput.value = autofill.nickname;
                emailInput.value = autofill.email;
                password1Input.value = autofill.password;
                password2Input.value = autofill.password;
                referralCodeInput.value = autofill.referralCode;
            }
        }

        public void SubmitData()
        {
            // The validators run in order and return at the first failure, so at most one error
            // shows per attempt.
            var nicknameValidator = new StringLengthValidator(GUIManager.ShowError, "Nick name", 4, 100);
            if (!nicknameValidator.Validate(nicknameInput.value))
            {
                return;
            }

            var emailValidator = new EmailValidator(GUIManager.ShowError, "Email");
            if (!emailValidator.Validate(emailInput.value))
            {
                return;
            }

            var passwordValidator = new StringLengthValidator(GUIManager.ShowError, "Password", 4, 100);
            if (!passwordValidator.Validate(password1Input.value))
            {
                return;
            }

            // The message callback receives whether the terms were accepted.
            GUIManager.ShowMessage(
                "By signing up you accept our terms and conditions and privacy policy. \n\n[00ffff][url=http://game.example/privacypolicy.html]http://game.example/privacypolicy.html[/url][-]",
                OnTermsButtonClicked);
        }

        public void SubmitDataWithFacebookLogin(SignupData partialSignupData)
        {
            // No field validation runs here; the lambda carries the partial Facebook data through
            // to the accept handler.
            GUIManager.ShowMessage(
                "By signing up you accept our terms and conditions and privacy policy. \n\n[00ffff][url=http://game.example/privacypolicy.html]http://game.example/privacypolicy.html[/url][-]",
                b => OnTermsButtonClickedFacebook(partialSignupData, b));
        }

        public void OnSignupWithFacebookButtonClicked()
        {
            // Hands off to GameManager's Facebook signup flow.
            GameManager.FacebookSignup();
        }

        public void OnTermsButtonClicked(bool accept)
        {
            if (accept)
            {
                MakeSignupRequest();
            }
            else
            {
                GUIManager.HideMessage();
            }
        }

        public void OnTermsButtonClickedFacebook(SignupData partialSignupData, bool accept)
        {
            if (accept)
            {
                MakeSignupRequestFacebook(partialSignupData);
            }
            else
            {
                GUIManager.HideMessage();
            }
        }

        public void MakeSignupRequest()
        {
            var signupData = new SignupData
            {
                faction = GameManager.PlayerData.Faction,
                nickname = nicknameInput.value,
                email = emailInput.value,
                password = password1Input.value,
                geoPosition = GameManager.GetPlayerGeoLocation(),
                referralCode = referralCode,
                deviceID = GameManager.GetDeviceID()
            };
            WWWManager.Signup(signupData);
        }

        public void MakeSignupRequestFacebook(SignupData partialSignupData)
        {
            // Same as MakeSignupRequest, except that nickname, email and password come from the
            // Facebook-supplied data.
            var signupData = new SignupData
            {
                faction = GameManager.PlayerData.Faction,
                nickname = partialSignupData.nickname,
                email = partialSignupData.email,
                password = partialSignupData.password,
                geoPosition = GameManager.GetPlayerGeoLocation(),
                referralCode = referralCode,
                deviceID = GameManager.GetDeviceID()
            };
            WWWManager.Signup(signupData);
        }
    }
}
