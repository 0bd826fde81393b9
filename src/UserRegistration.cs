/*
 * Registers the inspector-held userDetails through ZenroLioService, setting over21 to 1 or 0
 * depending on which method is called. On success the returned user replaces userDetails, and
 * PlayerModel gets that user, the user QR codes and the available QR codes. onComplete then
 * receives the new user, while errors go straight to onError.
 */
using UnityEngine;
using UnityEngine.Events;
using Dorromex.Attributes;

namespace ZenroLio
{
	public class UserRegistration : MonoBehaviour
	{
		private ZenroLioService service;
		public UserVO userDetails;
		[HideInInspector]
		public UnityEvent invalidPassword = new UnityEvent();
		[HideInInspector]
		public UnityEvent passwordMismatch = new UnityEvent();

		void Start()
		{
			// Both register methods need this lookup to have run first, because they call the
			// service directly.
			service = FindObjectOfType<ZenroLioService>();
		}

		[ExposeMethodInEditor]
		public void RegisterOver18(UnityAction<UserVO> onComplete, UnityAction<Dorromex.Services.ServiceRequest> onError)
		{
			userDetails.over21 = 1;
			service.UserRegister(userDetails, (UserLoginResponseVO response) => 
			{
				PlayerModel.userDetails = userDetails = response.user;
				PlayerModel.userQRCodes = response.userQRCodes;
				PlayerModel.availableQRCodes = response.qrCodes;
				onComplete(userDetails);
			}, onError);
		}

		[ExposeMethodInEditor]
		public void RegisterUnder18(UnityAction<UserVO> onComplete, UnityAction<Dorromex.Services.ServiceRequest> onError)
		{
			// Clears the over21 flag before sending, so an earlier RegisterOver18 on the same
			// details cannot register a minor as an adult.
			userDetails.over21 = 0;
			service.UserRegister(userDetails, (UserLoginResponseVO response) => 
			{
				PlayerModel.userDetails = userDetails = response.user;
				PlayerModel.userQRCodes = response.userQRCodes;
				PlayerModel.availableQRCodes = response.qrCodes;
				onComplete(userDetails);
			}, onError);
		}
	}
}
