/*
 * Navigation-only page whose buttons open MainMenu, LoginPage or SignUpPage; its Facebook handler
 * does nothing.
 */
using UnityEngine;

public class UILoginSelectionPage : Page 
{
	public void OnBackButtonPressed()
	{
		ShowPage("MainMenu");
	}

	public void OnLoginEmailPasswordButtonPressed()
	{
		ShowPage("LoginPage");
	}

	public void OnSignUpEmailPasswordButtonPressed()
	{
		ShowPage("SignUpPage");
	}

	public void OnFacebookLoginButtonPressed()
	{
	}
}
