// Stand-in for the Steam wrapper's entry point: a running client for one local user. Results come as
// callbacks, handed to their handlers when Update pumps them. Settings (public static fields, read at
// start from environment variables):
//   Off         STEAM_OFF=1        Initialize fails as when no client runs
//   UserName    STEAM_USER_NAME    the local user's name (default "Player")
//   UserId      STEAM_USER_ID      the local user's 64-bit id (default 1)
//   Language    STEAM_LANGUAGE     the game language the client reports (default "english")
//   AppId       STEAM_APPID        the running app's id (default: the one given to RestartAppIfNecessary)
//   CloudFolder STEAM_CLOUD_DIR    where cloud files are kept (default <temp>/steam-cloud)
using System;
using System.Collections.Generic;
using System.IO;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public class Steam
	{
		public static bool Off = Setting("STEAM_OFF", "0") == "1";
		public static string UserName = Setting("STEAM_USER_NAME", "Player");
		public static ulong UserId = ParseId(Setting("STEAM_USER_ID", "1"));
		public static string Language = Setting("STEAM_LANGUAGE", "english");
		public static uint AppId = (uint)ParseId(Setting("STEAM_APPID", "0"));
		public static string CloudFolder = Setting("STEAM_CLOUD_DIR", Path.Combine(Path.GetTempPath(), "steam-cloud"));

		static uint restartAppId;
		readonly Queue<Action> pending = new Queue<Action>();

		public SteamUser User { get; private set; }
		public SteamApps Apps { get; private set; }
		public SteamFriends Friends { get; private set; }
		public SteamUtils Utils { get; private set; }
		public SteamUserStats Stats { get; private set; }
		public SteamRemoteStorage Cloud { get; private set; }

		public AppID AppID { get { return new AppID(AppId != 0 ? AppId : restartAppId); } }

		/// <summary>Gets what a callback handler throws; with no handler, Update throws it on.</summary>
		public event Action<Exception> ExceptionThrown;

		Steam()
		{
			User = new SteamUser();
			Apps = new SteamApps();
			Friends = new SteamFriends();
			Utils = new SteamUtils();
			Stats = new SteamUserStats(this);
			Cloud = new SteamRemoteStorage();
		}

		/// <summary>The game already runs under this client, so no restart is needed.</summary>
		public static bool RestartAppIfNecessary(uint appId)
		{
			restartAppId = appId;
			return false;
		}

		public static Steam Initialize()
		{
			if (Off)
				throw new InvalidOperationException("Steam client is not running.");
			return new Steam();
		}

		/// <summary>Stats, achievements and leaderboards kept so far are dropped, as for a new run.</summary>
		public static void ClearRunData()
		{
			SteamUserStats.Clear();
		}

		/// <summary>Hands the callbacks posted before this call to their handlers; those posted meanwhile wait for the next call.</summary>
		public void Update()
		{
			for (int n = pending.Count; n > 0; n--)
			{
				Action callback = pending.Dequeue();
				try
				{
					callback();
				}
				catch (Exception e)
				{
					if (ExceptionThrown == null)
						throw;
					ExceptionThrown(e);
				}
			}
		}

		public void Shutdown()
		{
			pending.Clear();
		}

		public void ReleaseManagedResources()
		{
			pending.Clear();
		}

		internal void Post(Action callback)
		{
			pending.Enqueue(callback);
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		static ulong ParseId(string text)
		{
			ulong value;
			return ulong.TryParse(text, out value) ? value : 0;
		}
	}
}
