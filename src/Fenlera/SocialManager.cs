using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlera
{
	/// <summary>
	/// Sharing and the store and social pages, through the device. The game's subclass opens its
	/// own store page and asks for its own Facebook permissions.
	/// </summary>
	public class SocialManager : Singleton<SocialManager>
	{
		private const string SocialPluginClass = "com.fenlera.social.SocialPlugin";
		private const string TwitterPackage = "com.twitter.android";
		private const string FacebookPageUrl = "https://www.facebook.com/";
		private const string TwitterPageUrl = "https://twitter.com/";

		public virtual void OpenAppStorePage()
		{
			Application.OpenURL(Syreza.Environment.Instance.DownloadUrl);
		}

		protected virtual List<string> GetFacebookPermissions()
		{
			return new List<string> { "public_profile" };
		}

		public bool IsTwitterAvailable()
		{
			using (AndroidJavaClass plugin = new AndroidJavaClass(SocialPluginClass))
			{
				return plugin.CallStatic<bool>("isAppInstalled", TwitterPackage);
			}
		}

		/// <summary>
		/// Shares the message through the Twitter app; the callback says whether it was shared.
		/// </summary>
		public void TwitterShare(string message, Action<bool> callback, string link = null, string imagePath = null)
		{
			bool shared = false;
			if (IsTwitterAvailable())
			{
				using (AndroidJavaClass plugin = new AndroidJavaClass(SocialPluginClass))
				{
					shared = plugin.CallStatic<bool>("shareText", TwitterPackage, message);
				}
			}
			if (callback != null)
			{
				callback(shared);
			}
		}

		public static void OpenFacebookPage()
		{
			Application.OpenURL(FacebookPageUrl);
		}

		public static void OpenTwitterPage()
		{
			Application.OpenURL(TwitterPageUrl);
		}
	}
}
