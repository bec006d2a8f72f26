/*
 * Holds the game's fixed user-facing strings and two per-character input filters. Strings with
 * {0}, {1} or {2} are templates for string.Format, where {0} is a coin amount and {1} an energy
 * amount. The filters return the character to keep it or '\0' to reject it, and the space-allowing
 * filter builds on the no-space one.
 */
using System;

namespace DrasaNia
{
	public static class GameText
	{
		/// <summary>
		/// Prefix strings end with a trailing space so a count or place name can be appended
		/// directly.
		/// </summary>
		public const string InvitesRemaining = "Number of invites remaining: ";
		public const string FoundTeams = "FOUND THESE TEAMS IN ";
		public const string NoTeamsFound = "No teams found in your area";
		public const string InvalidVoucherCode = "The referral code you entered is invalid.";
		/// <summary>
		/// The square-bracket parts are label markup: a colour tag, a url tag that makes the text
		/// tappable, and [-] closing the colour.
		/// </summary>
		public const string AcceptTermsAndConditions = "By signing up you accept our terms and conditions and privacy policy. \n\n[00ffff][url=http://game.example/privacypolicy.html]http://game.example/privacypolicy.html[/url][-]";
	

		public const string PasswordsDontMatch = "Passwords don't match";

		public const string Members = "Members";
		public const string Info = "Info";

		public const string Raid = "Raid";
		public const string Conquer = "Conquer";
		public const string TransferResources = "Transfer Resources";
		public const string TransferResourcesFromBase = "Transfer Resources From Base";
		public const string TransferResourcesToBase = "Transfer Resources To Base";
		public const string Claim = "Claim";
		public const string Harvest = "Harvest";
		public const string PointOfInterests = "Points of Intereset";
		
		public const string NoPOIInTheArea = "No  points of interest found.";
		/// <summary>
		/// {0} takes the resource maximum, so string.Format with 500 gives "Max 500".
		/// </summary>
		public const string ResourceMax = "Max {0}";
		public const string CouldNotLogIn = "Could not log you in. Make sure your email and password is correct and try again.";
		/// <summary>
		/// Tutorial texts come as a title plus numbered bodies for each step; \n breaks the line
		/// inside the dialog.
		/// </summary>
		public const string MoveTutorialTitle = "Navigation";
		public const string MoveTutorialBody1 = "Greetings, soldier. \nWelcome to DrasaNia basic training.";
		public const string MoveTutorialBody2 = "This DrasaNia Beta gives an overview of how to perform basic functions such as claiming territories for our faction.";
		public const string MoveTutorialBody3 = "This is the Tactical Map Beta Version. \nIt will track your movement and display the situation of the battlefield around you.";

		public const string AreasTutorialTitle = "Areas";
		public const string AreasTutorialBody1 = "The map is divided into Areas. \nBlue areas are claimed by the Humans, yellow by the Evolved.";
		public const string AreasTutorialBody2 = "In actual game play, areas will contain POIs (Points Of Interest), granting resources and tactical advantages when controlled.";

		public const string ClaimAreasTutorialTitle = "Claiming areas";
		public const string ClaimAreasTutorialBody1 = "Grey areas are free. You can claim them for our faction!\n\nTap on your current area.";
		public const string ClaimAreasTutorialBody2 = "Tap on Claim.";
		public const string ClaimAreasTutorialBody3 = "Well done, this area belongs to us now!";
		public const string ClaimAreasTutorialBody4 = "Claiming an area drains Hacking Power. \nHacking Power is going to be necessary to perform actions. It can be recovered by resting.";

		public const string HarvestPOITutorialTitle = "Harvesting";
		public const string HarvestPOITutorialBody1 = "All areas and some structures produce resources. You can harvest these resources to be stored.\n\nTap on this structure.";
		public const string HarvestPOITutorialBody2 = "Tap on Harvest.";
		public const string HarvestPOITutorialBody3 = "Well done! In actual game play, every player can harvest areas and POIs controlled by their faction. New resources will be produced over time.";

		public const string BlockRaidTutorialTitle = "Blocking a Raid";
		public const string BlockRaidTutorialBody1 = "An enemy is raiding one of our areas!";
		public const string BlockRaidTutorialBody2 = "You can block the raid, retrieving all the stolen resources!\nTap on the area under attack.";
		public const string BlockRaidTutorialBody3 = "Tap on Block Raid.";
		public const string BlockRaidTutorialBody4 = "Good job! You blocked the raid.";

		public const string RaidBaseTutorialTitle = "Raiding";
		public const string RaidBaseTutorialBody1 = "Let’s give them a taste of their own medicine.\n\nTap on this enemy area.";
		public const string RaidBaseTutorialBody2 = "Tap on Start Raid.";
		public const string RaidBaseTutorialBody3 = "In full version game play, raiding will take time. The longer you stick around, the more resources you will get.";

		public const string ConqueringVideoTutorialTitle = "Conquering";
		public const string ConqueringVideoTutorialBody1 = "Basic Training is complete. \n\nYou are now ready for a real battlefield!";
		public const string ConqueringVideoTutorialBody2 = "Keep training with DrasaNia Beta. Soon enough, you will learn how to conquer enemy areas and engage in epic duels. \nWatch this!";

		public const string NotImplemented = "Action not implemented for now.";
		public const string AreaClaimed = "The area has been claimed!";
		/// <summary>
		/// In these templates {0} receives coins and {1} energy, so 10 and 5 give "10 coins and 5
		/// energy have been transfered from base."
		/// </summary>
		public const string TransferResourcesFromBaseSuccess = "{0} coins and {1} energy have been transfered from base.";
		public const string TransferResourcesToBaseSuccess = "{0} coins and {1} energy have been transfered to base.";
		/// <summary>
		/// Here {0} and {1} are per-minute rates rather than totals.
		/// </summary>
		public const string StarRaidSucess = "The raid has started at a rate of {0} coins and {1} energy per minute.";
		public const string EndRaidSucess = "Raid Finished! {0} coins and {1} energy points have been transferred.";
		/// <summary>
		/// The two block-raid results differ in whether resources had already been taken; only the
		/// first carries amounts.
		/// </summary>
		public const string BlockRaidSucessResourcesStolen = "You blocked the raid! Raid Finished! {0} coins and {1} energy points were stolen.";
		public const string BlockRaidSucessResourcesNotStolen = "You blocked the raid in time and no resources were stolen.";
		public const string NothingToRaid = "No resources to raid in the area.";
		public const string MoneyTransferToBankSuccess = "{0} coins & {1} energy points have been tranfered to bank.";
		public const string MoneyTransferToPlayerSuccess = "{0} coins & {1} energy points have been tranfered from bank.";
		public const string HarverstSuccess = "{0} coins and {1} energy has been harvested.";
		public const string UpgradeSuccess = "{0} coins and {1} energy has been transfered to the building.";
		/// <summary>
		/// {2} takes the building's new level.
		/// </summary>
		public const string UpgradeSuccessNextLevel = "{0} coins and {1} energy has been transfered to the building. You upgraded the building to level {2}";

		/// <summary>
		/// Captions for the popup action buttons, kept apart from the status messages above.
		/// </summary>
		public const string InfoPopupButtonText = "Info";
		public const string UpgradePopupButtonText = "Upgrade";
		public const string AddPOIButtonText = "Build";
		public const string StopRaidButtonText = "Finish Raid";
		public const string StartRaidPopupButtonText = "Start Raid";
		public const string TransferToBasePopupButtonText = "Transfer to base";
		public const string TransferFromBasePopupButtonText = "Transfer from base";
		public const string BlockRaidPopupButtonText = "Block Raid";
		public const string HarvestPopupButtonText = "Harvest";
		public const string HarvestWithDronePopupButtonText = "Harvest with Drone";
		public const string TransferToBankPopupButtonText = "Transfer to Bank";
		public const string TransferFromBankPopupButtonText = "Transfer from Bank";
		public const string TransferToBankWithDronePopupButtonText = "Drone to Bank";
		public const string TransferFromBankWithDronePopupButtonText = "Drone from Bank";
		public const string ClaimPopupButtonText = "Claim";
		public const string DroneDeployedText = "Drone deployed";
		public const string DroneInUseText = "Drone already in use";


		public const string NotEnoughResourcesToBuild = "You do not have enough resources to build this item.";

		/// <summary>
		/// Accepts ASCII letters, digits and the characters . _ - @ +, returning the character
		/// unchanged, and returns '\0' for anything else, including spaces and accented letters.
		/// For example 'k' and '@' come back as is, while ' ' and '#' come back as '\0'.
		/// </summary>
		public static Char ValidateLegalCharactersNoSpace (string str, int length, char ch)
		{
			// Allow characters with names and terms

			if (ch >= 'A' && ch <= 'Z')
				return ch;

			if (ch >= 'a' && ch <= 'z')
				return ch;

			if (ch >= '0' && ch <= '9')
				return ch;

			// Allow punctuation
			
			if (ch == '.')
				return ch;
			
			if (ch == '_')
				return ch;

			if (ch == '-')
				return ch;

			if (ch == '@')
				return ch;

			if (ch == '+')
				return ch;

			// '\0' is the rejection value that ValidateLegalCharacters tests for.
			return '\0';
		}

		/// <summary>
		/// Same set as ValidateLegalCharactersNoSpace plus the space character, so "two words"
		/// passes character by character here while its space is rejected there.
		/// </summary>
		public static Char ValidateLegalCharacters (string str, int length, char ch)
		{
			char charFromNoSpace = ValidateLegalCharactersNoSpace (str, length, ch);
			
			// A non-'\0' result means the inner filter accepted ch and returned it unchanged, so
			// returning ch gives the same value.
			if (charFromNoSpace != '\0')
				return ch;

			if (ch == ' ')
				return ch;

			return '\0';
		}
	}
}
