// Stand-ins for the Twitter, Play Game Services and Chartboost plug-ins (namespace Prime31): sign-in,
// score and ad services that are not rebuilt. Each prints what a person would see of it; the Twitter
// sign-in signs in a stand-in user at once.
using System;
using UnityEngine;

namespace Prime31
{
	public static class TwitterManager
	{
		public static event Action<string> loginSucceededEvent;

		internal static void LoginSucceeded(string username)
		{
			if (loginSucceededEvent != null)
				loginSucceededEvent(username);
		}
	}

	public static class TwitterCombo
	{
		private static string kUsername = "player";
		private static bool _loggedIn;

		static TwitterCombo()
		{
			Engine.reset += () => _loggedIn = false;
		}

		/// <summary>
		/// This stub ignores both keys, while the real plug-in sets up its Twitter app with them.
		/// </summary>
		public static void init(string consumerKey, string consumerSecret)
		{
		}

		public static bool isLoggedIn()
		{
			return _loggedIn;
		}

		public static void showLoginDialog()
		{
			_loggedIn = true;
			Console.WriteLine("[twitter] signed in as " + kUsername);
			TwitterManager.LoginSucceeded(kUsername);
		}

		public static void postStatusUpdate(string status)
		{
			Console.WriteLine("[tweet] " + status);
		}
	}

	public static class PlayGameServices
	{
		public static void init(string clientId, params bool[] options)
		{
			Console.WriteLine("[play games] ready");
		}

		public static void authenticate()
		{
			Console.WriteLine("[play games] signed in");
		}

		public static void showLeaderboard(string leaderboardId)
		{
			Console.WriteLine("[leaderboard] " + leaderboardId + " shown");
		}

		public static void unlockAchievement(string achievementId, bool showsNotification)
		{
			Console.WriteLine("[achievement] " + achievementId + " unlocked");
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			Console.WriteLine("[score] " + score + " submitted to " + leaderboardId);
		}
	}

	public static class Chartboost
	{
		/// <summary>
		/// The ids, signatures and cacheInterstitials are ignored here, while the real plug-in
		/// registers and caches with them.
		/// </summary>
		public static void init(string appId, string appSignature, string androidAppId, string androidAppSignature, bool cacheInterstitials)
		{
			Console.WriteLine("[ads] ready");
		}

		public static void showInterstitial(string location)
		{
			Console.WriteLine("[ads] interstitial at " + location);
		}
	}
}
