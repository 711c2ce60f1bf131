using System.Collections.Generic;
using Facebook.Unity;

namespace cymerel {
	public class FacebookManager : Singleton<FacebookManager> {
		public delegate void OnFacebookConnectedDelegate(bool success);

		public static bool IsLoggedIn { get { return FB.IsLoggedIn; } }

		/// <summary>
		/// Raised by Connect once the Facebook login answers, with whether it logged in.
		/// </summary>
		public event OnFacebookConnectedDelegate OnFacebookConnected;

		public void Connect() {
			FB.LogInWithReadPermissions(new List<string> { "public_profile" }, () => {
				if (OnFacebookConnected != null) OnFacebookConnected(FB.IsLoggedIn);
			});
		}
	}
}
