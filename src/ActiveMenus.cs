namespace ZenroLio
{
	// This is just a static class used by the Awake() method in Main
	// This defines the MENUS and OVERLAYS that will be loaded at app start
	public class ActiveMenus
	{
		/// <summary>
		/// Each entry is a name looked up at app start, so renaming a menu means changing it here
		/// too; names must match exactly, including the casing of "FulLRegistrationUI".
		/// </summary>
		public static string[] menus = {
			 "HomeScreenUI",
			 "BrandSelectUI",
			 "MyCardsUI",
			 "MultiplayerMainMenuUI",
			 "FulLRegistrationUI",
			 "AgeGateUI",
			 "CanContactUI",
			 "LoginUI",
			 "ForgotPasswordUI",
			 "PostLoginUI",
			 "MultiplayerInviteCountdownUI",
			 "MultiplayerFindingRandomUI",
			 "MultiplayerRandomCountdownUI",
			 "MultiplayerInvitePlayerUI",
			 "ZenroLioUI",
			 "BookATestDriveUI",
			 "EndScreenUI",
			 "SubmitScoreUI",
			 "ClassicModeHowManyCardsUI",
			 "ClassicModeDropPlayedCardsUI",
			 "MultiplayerModeHowManyCardsUI",
			 "MultiplayerModeDropPlayedCardsUI",
			 "TutorialUI",
			 "IntroUI",
			 "WelcomeOne",
			 "WelcomeTwo",
			 "WelcomeMenu",
			 "ClaimYourPackIntroUI",
			 "ClaimYourPackUI",
			 "ClaimYourPackReceivedUI",
			 "ClaimYourPackIntroSylezaUI",
			 "ClaimYourPackSylezaUI",
			 "ClaimYourPackReceivedSylezaUI",
			 "NotificationsUI",
			 "Syleza",
			 "GameSummaryUI",
			 "LeaderboardUI",
			 "QRScannerUI"
		};

		// These are all loaded as overlays e.g put on top and can be hidden using whatever transition
		public static string[] overlays = {
			"SettingsPageUI",
			"EditNotificationsUI",
			"GameBeginUI",
			"ConfirmQuitUI",
			"PlaceholderPopupUI",
			"ProcessingOverlayUI",
			"TermsUI",
			"BarsUI",
			"EditMyDetailsUI",
			"InformationUI",
			"CreditsUI",
			"SettingsUI"
		};
	}
}
