// Stand-in for the Steam wrapper's user, apps, friends and utils interfaces: one local user with no
// friends, no overlay and no avatars. As licence server it refuses every ownership check.
using System;
using System.Collections.Generic;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public class SteamUser
	{
		public SteamID GetSteamID()
		{
			return new SteamID(Steam.UserId);
		}

		/// <summary>No ticket is issued: the size is 0 and the handle the invalid one.</summary>
		public uint GetAuthSessionTicket(IntPtr ticket, int maxTicket, out uint ticketSize)
		{
			ticketSize = 0;
			return 0;
		}

		/// <summary>The licence server refuses every ticket, whatever is set.</summary>
		public BeginAuthSessionResult BeginAuthSession(IntPtr ticket, int ticketSize, SteamID user)
		{
			return BeginAuthSessionResult.InvalidTicket;
		}
	}

	public class SteamApps
	{
		/// <summary>Ownership is always refused.</summary>
		public bool IsSubscribedApp(AppID app)
		{
			return false;
		}

		/// <summary>No DLC is owned, so none is installed.</summary>
		public bool IsDlcInstalled(AppID app)
		{
			return false;
		}

		public string GetCurrentGameLanguage()
		{
			return Steam.Language;
		}
	}

	public class SteamFriends
	{
		readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();

		public event Action<CallbackStructures.GameOverlayActivated> GameOverlayActivated;
		public event Action<CallbackStructures.GameRichPresenceJoinRequested> GameRichPresenceJoinRequested;

		public bool SetRichPresence(string key, string value)
		{
			richPresence[key] = value;
			return true;
		}

		public int GetFriendCount(FriendFlags flags)
		{
			return 0;
		}

		/// <summary>The local user has no friends, so every index gives the invalid id 0.</summary>
		public SteamID GetFriendByIndex(int index, FriendFlags flags)
		{
			return new SteamID(0);
		}

		/// <summary>Every user's information is at hand, so nothing needs to be requested.</summary>
		public bool RequestUserInformation(SteamID user, bool requireNameOnly)
		{
			return false;
		}

		public string GetPersonaName()
		{
			return Steam.UserName;
		}

		/// <summary>Only the local user is known; any other id gives an empty name.</summary>
		public string GetFriendPersonaName(SteamID user)
		{
			return user.AsUInt64 == Steam.UserId ? Steam.UserName : string.Empty;
		}

		public ImageHandle GetLargeFriendAvatar(SteamID user)
		{
			return new ImageHandle();
		}

		// No overlay runs: these show nothing.
		public void ActivateGameOverlay(OverlayDialog dialog)
		{
		}

		public void ActivateGameOverlayToUser(OverlayDialogToUser dialog, SteamID user)
		{
		}

		public void ActivateGameOverlayToWebPage(string url)
		{
		}
	}

	public class SteamUtils
	{
		public event Action<CallbackStructures.LowBatteryPower> LowBatteryPower;
		public event Action<CallbackStructures.SteamShutdown> SteamShutdown;
		public event Action<CallbackStructures.GamepadTextInputDismissed> GamepadTextInputDismissed;

		/// <summary>No overlay runs, so the prompt never opens.</summary>
		public bool ShowGamepadTextInput(GamepadTextInputMode mode, GamepadTextInputLineMode lineMode, string description, uint charMax)
		{
			return false;
		}

		public GamepadTextInput GetEnteredGamepadTextInput()
		{
			return new GamepadTextInput { Text = string.Empty };
		}

		/// <summary>No image is held, so no handle has a size or pixels.</summary>
		public bool GetImageSize(ImageHandle image, out uint width, out uint height)
		{
			width = 0;
			height = 0;
			return false;
		}

		public bool GetImageRGBA(ImageHandle image, IntPtr buffer, int bufferSize)
		{
			return false;
		}
	}
}
