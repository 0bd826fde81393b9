using Dorromex.Attributes;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroLio
{
	/*
		Script used for the Login UI
		Handles required data and provides methods to callback to the ZenroLioService
	*/
	public class UserLogin : MonoBehaviour
	{
		private ZenroLioService service;

		// These are set in the Login UI
		public string userName;
		public string password;
		public string session;
		public bool LoggedIn { get; private set; }

		void Awake()
		{
			service = FindObjectOfType<ZenroLioService>();
		}

		[ExposeMethodInEditor]
		public void Login()
		{
			// On success the three PlayerModel fields are replaced from the response; the failure
			// callback does nothing, so a failed login leaves PlayerModel unchanged.
			service.UserLogin(userName, password, (UserLoginResponseVO response) =>
			{
				PlayerModel.userDetails = response.user;
				PlayerModel.userQRCodes = response.userQRCodes;
				PlayerModel.availableQRCodes = response.qrCodes;
				LoggedIn = true;
			},
			(r) => { });
		}

		[ExposeMethodInEditor]
		public void LazyLogin()
		{
			// Signs in again with a stored session value instead of a password, filling
			// PlayerModel the same way as Login.
			service.UserLazyLogin(session, (UserLoginResponseVO response) =>
			{
				PlayerModel.userDetails = response.user;
				PlayerModel.userQRCodes = response.userQRCodes;
				PlayerModel.availableQRCodes = response.qrCodes;
				LoggedIn = true;
			},
			() => { });
		}

		[ExposeMethodInEditor]
		public void PasswordReset()
		{
			service.UserRequestPasswordReset(userName, (r) => { }, (r) => { });
		}

		[ExposeMethodInEditor]
		public void Logout()
		{
			// Only userDetails is reset on logout; userQRCodes and availableQRCodes keep their
			// last values. The service signs the user out on this device even when the logout
			// fails, so LoggedIn is cleared either way.
			service.Logout((r) => {
				PlayerModel.userDetails = new UserVO();
				LoggedIn = false;
			}, (r) => { LoggedIn = false; });
		}
	}
}
