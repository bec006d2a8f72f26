/*
 * Collects a nickname for a Facebook sign-up in progress, checks it and hands the completed
 * SignupData to GameManager.
 */
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
    public class NicknamePanel : GameBehaviour
    {
        public UIInput                                                                  nicknameInput;
        private SignupData partialSignupData;

        public void Start()
        {
            // Typed characters go through GameText.ValidateLegalCharactersNoSpace before they
            // reach the input.
            nicknameInput.onValidate = GameText.ValidateLegalCharactersNoSpace;
        }

        public void Init(SignupData partialSignupData)
        {
            this.partialSignupData = partialSignupData;
        }

        public void Submit()
        {
            var validator = new StringLengthValidator(GUIManager.ShowError, "Nick name", 4, 100);
            // A nickname shorter than 4 or longer than 100 characters shows an error and leaves
            // the panel open. Init must have run before this.
            if(!validator.Validate(nicknameInput.value)) return;
            partialSignupData.nickname = nicknameInput.value;
            GameManager.OnNickNameChosenForFacebookLogin(partialSignupData);
            gameObject.SetActive(false);
        }
    }
}
