/*
 * Wraps the ManagedSteam API in a Unity component that every other part of the program reaches
 * through the static SteamInterface property. Initialize records this object as the singleton,
 * creates the Steam interface once, subscribes its callbacks, checks ownership with an auth
 * session ticket plus a subscription test, and requests stats and global achievement percentages.
 * Update pumps Steam every frame, and that pumping is what delivers every subscribed event,
 * including the leaderboard events that Rankings hooks. Cleanup, run from OnDestroy or
 * OnApplicationQuit, frees the ticket buffer and releases Steam. The remaining methods are thin
 * wrappers for cloud files, stats, achievements, friends, overlays and avatar textures, and all of
 * them assume Initialize has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using UnityEngine;
using System.Runtime.InteropServices;


namespace CysaTra.PlatformSpecific.Steam
{
    /// Steam API support
    public class SteamCore : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Initialize, even when that call fails, and cleared in OnDestroy only by the
        /// object it points to.
        /// </summary>
        public static SteamCore instance = null;

        //Must set your AppID here
        public int AppID;

        /// <summary>
        /// Static, so it is shared by every SteamCore. It is null before a successful Initialize
        /// and after Cleanup, and that null check gates both pumping in Update and the release in
        /// Cleanup.
        /// </summary>
        internal static ManagedSteam.Steam SteamInterface { get; set; }

        //SteamID accessor
        public ulong SteamID { get { return SteamInterface.User.GetSteamID().AsUInt64; } }

        //**** Basic Steam Functionality ********************************************************//

        [HideInInspector]
        public bool Available = false;
        string Status;
        string AchievementStatus;
        /// <summary>
        /// Cleared just before a gamepad prompt opens and set by the dismiss callback;
        /// GetGamepadTextInput spins until it becomes true.
        /// </summary>
        bool bGamepadTextInputDismissed = false;

        public void Initialize()
        {
            instance = this;

            //restart to proper location via steam so it gets overlay support
            ManagedSteam.Steam.RestartAppIfNecessary((uint)AppID);

            // Once the interface exists, a repeated call skips creation and subscription, so
            // handlers are not attached twice.
            if (SteamInterface == null)
            {
                try
                {
                    SteamInterface = ManagedSteam.Steam.Initialize();
                    Available = true;

                    //setup event handling
                    var utils = SteamInterface.Utils;
                    utils.LowBatteryPower += LowBatteryPowerFunc;
                    utils.SteamShutdown += SteamShutdownFunc;
                    utils.GamepadTextInputDismissed += GamepadTextInputDismissedFunc;

                    SteamInterface.ExceptionThrown += ExceptionThrown;

                    SteamInterface.Friends.GameOverlayActivated += OverlayToggle;


                    SteamInterface.Stats.GlobalAchievementPercentagesReady += Stats_GlobalAchievementPercentagesReady;
                    SteamInterface.Friends.GameRichPresenceJoinRequested += Friends_GameRichPresenceJoinRequested;
                    

                    //Check to make sure we have the right to own the game
                    AuthTicket = Marshal.AllocHGlobal(1024);
                    // The 1024-byte unmanaged buffer receives the ticket and PcbTicket receives
                    // the length actually written; the buffer stays allocated until Cleanup frees
                    // it.
                    SteamInterface.User.GetAuthSessionTicket(AuthTicket, 1024, out PcbTicket);
                    BeginAuthSessionResult result = SteamInterface.User.BeginAuthSession(AuthTicket, (int)PcbTicket, SteamInterface.User.GetSteamID());
                    // A failed auth session always means no license; otherwise the subscription
                    // check decides. SteamDRMCheck later reads this result.
                    if (result != ManagedSteam.SteamTypes.BeginAuthSessionResult.Ok)
                        HasLicense = UserHasLicenseForAppResult.DoesNotHaveLicense;
                    else
                    {
                        if (SteamInterface.Apps.IsSubscribedApp(SteamInterface.AppID))
                            HasLicense = UserHasLicenseForAppResult.HasLicense;
                        else
                            HasLicense = UserHasLicenseForAppResult.DoesNotHaveLicense;
                    }

                    //Request stats
                    SteamInterface.Stats.RequestCurrentStats();
                    // The answer arrives through GlobalAchievementPercentagesReady, which forwards
                    // it to Achievements.
                    SteamInterface.Stats.RequestGlobalAchievementPercentages();

                }
                catch (System.Exception)
                {
                    // A failure that happens before SteamInterface is assigned leaves it null and
                    // Available false, so a later Initialize or RetryInitialize can try again.
                    Debug.LogError("[Platform] Steam Presence Check Failed");
                    return;
                }

            }
        }

        bool waitForInitialize = false;
        /// <summary>
        /// The waitForInitialize flag keeps at most one delayed retry pending; further calls during
        /// the wait do nothing.
        /// </summary>
        private void RetryInitialize()
        {
            if (waitForInitialize)
                return;
            StartCoroutine(InitializeDelayed());
        }

        IEnumerator InitializeDelayed()
        {
            waitForInitialize = true;
            // WaitForSeconds counts Unity's scaled time, so the delay stretches or shrinks with
            // Time.timeScale.
            yield return new WaitForSeconds(3);
            waitForInitialize = false;
            Initialize();
        }

        /// <summary>
        /// Latch that makes the connect string a one-shot value: after it has been returned once,
        /// every later read yields null.
        /// </summary>
        static bool HaveNotFastConnectString = false;
        static string OverrideFastConnectString = null;
        public static string fastConnectString
        {
            get
            {
                try
                {
                    // Example: with the arguments "game.exe +connect 123", the first read returns
                    // "123" and sets the latch, and the next read returns null. If "+connect" is
                    // the last argument, the loop ends without a value and the latch stays unset.
                    if (HaveNotFastConnectString)
                        return null;
                    if (OverrideFastConnectString != null)
                    {
                        // A join request received at runtime takes priority over the command line.
                        HaveNotFastConnectString = true;                        
                        return OverrideFastConnectString;
                    }

                    bool bConnect = false;
                    string[] cmdLineArgs = Environment.GetCommandLineArgs();

                    foreach (string cmd in cmdLineArgs)
                    {
                        if (bConnect)
                        {
                            HaveNotFastConnectString = true;
                            return cmd;
                        }
                        else if (cmd == "+connect")
                            bConnect = true;
                    }
                }
                catch(Exception)
                {
                }
                // Reached when nothing matched, or when reading the arguments threw and the
                // exception was swallowed.
                return null;
            }
        }

        private void Friends_GameRichPresenceJoinRequested(CallbackStructures.GameRichPresenceJoinRequested value)
        {
            // The friend's SteamID is stored as a decimal string, so fastConnectString hands it
            // out once, and is also passed straight to quick connect.
            OverrideFastConnectString = value.SteamIDFriend.AsUInt64.ToString();
            Main.Core.SummonQuickConnect(OverrideFastConnectString);
        }

        public bool HaveDLC(uint ID)
        {
            return SteamInterface.Apps.IsDlcInstalled(new AppID(ID));
        }

        public string GetSteamLang()
        {
            return SteamInterface.Apps.GetCurrentGameLanguage();
        }

        private void Stats_GlobalAchievementPercentagesReady(CallbackStructures.GlobalAchievementPercentagesReady value, bool ioFailure)
        {
            CysaTra.Leaderboards.Achievements.Steam_AchievementsReceived(value, ioFailure);    
        }


        /// <summary>
        /// A null argument leaves that rich presence key untouched. The connect value is prefixed
        /// with "+connect ", the same token that fastConnectString scans the command line for.
        /// </summary>
        public void SetRichPresence(string Status, string ConnectData)
        {
            if (instance != null && instance.IsSteamAvailable())
            {

                //If in steam and a user login is detected, do this
                if (SteamInterface != null)
                {
                    if (Status != null)
                        SteamInterface.Friends.SetRichPresence("status", Status);
                    if (ConnectData != null)
                        SteamInterface.Friends.SetRichPresence("connect", "+connect " + ConnectData);
                }
                else
                {
                    Debug.LogError("SetRichPresence Error (SteamInterface == Null)");
                    return;
                }
            }            
        }


        public bool IsSteamAvailable()
        {
            return Available;
        }

        /// <summary>
        /// Returns false whenever Steam never initialized, whatever HasLicense holds.
        /// </summary>
        public bool SteamDRMCheck()
        {
            if (Available)
                return (HasLicense == UserHasLicenseForAppResult.HasLicense);
            else
                return false;
        }


        private void OverlayToggle(CallbackStructures.GameOverlayActivated value)
        {
            if (value.Active)
            {
            }
        }


        private void ExceptionThrown(System.Exception e)
        {
        }



        //PC Cloud Steam Functions
        public bool CloudFileExist(string Filename)
        {
            var cloud = SteamInterface.Cloud;
            return cloud.Exists(Filename);
        }

        //Returns the byte array
        public byte[] GetCloudFileData(string Filename)
        {
            var cloud = SteamInterface.Cloud;

            int fileSize = cloud.GetSize(Filename);
            // The buffer is sized from GetSize, but only bytesRead bytes are copied, so a short
            // read gives a shorter array. The buffer is freed after the copy.
            IntPtr pvData = Marshal.AllocHGlobal(fileSize);
            int bytesRead = cloud.Read(Filename, pvData, fileSize);

            byte[] result = new byte[bytesRead];
            Marshal.Copy(pvData, result, 0, bytesRead);

            Marshal.FreeHGlobal(pvData);

            return result;
        }

        //Get a list of filenames
        public string[] GetCloudFileList()
        {
            int numFiles = SteamInterface.Cloud.GetFileCount();
            // One slot per cloud file; the size reported for each file is read but not kept.
            string[] result = new string[numFiles];

            for (int i = 0; i < numFiles; i++)
            {
                int fileSize;
                result[i] = SteamInterface.Cloud.GetFileNameAndSize(i, out fileSize);
            }

            return result;
        }


        //Filename is the name of the file in steam's cloud to write to. This can be any name of the following types
        // "FileName"
        // "./FileName"
        // "./Folder/FileName"
        // "./Folder/Subfolder/FileName"
        public void WriteCloudFileData(string Filename, byte[] data)
        {
            // Pinning keeps the garbage collector from moving the array while native code reads
            // it, and the finally block unpins it even if Write throws.
            GCHandle arrayHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                IntPtr pvData = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
                SteamInterface.Cloud.Write(Filename, pvData, data.Length);
            }
            finally
            {
                arrayHandle.Free();
            }
        }

        public void DeleteCloudFile(string Filename)
        {
            var cloud = SteamInterface.Cloud;

            // Delete removes the file, and Forget then drops the local copy from cloud tracking.
            cloud.Delete(Filename);
            cloud.Forget(Filename);
        }


        //Unlock an achievement BY NAME. NOT BY NUMBER.
        public void UnlockAchievement(string AchievementName)
        {
            SteamInterface.Stats.SetAchievement(AchievementName);
        }


        //Set a stat
        public void SetStat(string Name, ushort Value)
        {
            // Every call stores the stats immediately. The ushort parameter limits values to the
            // range 0 to 65535.
            SteamInterface.Stats.SetStat(Name, (int)Value);
            SteamInterface.Stats.StoreStats();
        }

        public ushort GetStat(string Name)
        {
            int value = 0;
            // Returns 0 when the stat can't be read. The cast keeps only the low 16 bits, so a
            // stored 70000 reads back as 4464.
            if (SteamInterface.Stats.GetStat(Name, out value))
                return (ushort)value;
            return 0;
        }

        public SteamID[] GetFriends()
        {
            const FriendFlags flags = FriendFlags.All;
            var friendCount = SteamInterface.Friends.GetFriendCount(flags);
            SteamID[] result = new SteamID[friendCount];

            for (int i = 0; i < friendCount; i++)
            {
                result[i] = SteamInterface.Friends.GetFriendByIndex(i, flags);
            }

            return result;
        }


        public bool HasUnlockedAchievement(string AchievementName)
        {
            var res = SteamInterface.Stats.GetAchievement(AchievementName);
            return res.result && res.sender;
        }

        //Removes the achievement
        public void RemoveAchievement(string AchievementName)
        {
            SteamInterface.Stats.ClearAchievement(AchievementName);
        }

        public void InviteFriendUI(SteamID SteamID)
        {
            // 1 = Chat
            // 5 = Invite
            // 7 = joining
            // Source: https://partner.steamgames.com/doc/api/ISteamFriends#EOverlayToUserDialog
            SteamInterface.Friends.ActivateGameOverlayToUser(OverlayDialogToUser.Invite, SteamID);
        }

        public void ShowSteamOverlay()
        {
            SteamInterface.Friends.ActivateGameOverlay(OverlayDialog.Friends);
        }

        public void ShowSteamWebpageOverlay(string Url)
        {
            SteamInterface.Friends.ActivateGameOverlayToWebPage(Url);
        }


        private void SteamShutdownFunc(CallbackStructures.SteamShutdown value)
        {
            Application.Quit();
        }

        private void LowBatteryPowerFunc(CallbackStructures.LowBatteryPower value)
        {
        }

        //Called when enter key or cancel key is pressed. Also called when the dismiss is called
        private void GamepadTextInputDismissedFunc(CallbackStructures.GamepadTextInputDismissed value)
        {
            bGamepadTextInputDismissed = true;
        }

        //Puts up a text prompt on steam for the user. Blocks until done. Output has a class technically
        public string GetGamepadTextInput()
        {
            var utils = SteamInterface.Utils;
            bGamepadTextInputDismissed = false;
            // Input is limited to 64 characters on one line. If the prompt fails to open, nothing
            // waits and the current entered text is still read.
            if (utils.ShowGamepadTextInput(GamepadTextInputMode.Normal, GamepadTextInputLineMode.SingleLine, "Example text input", 64))
            {
                // Blocks the calling thread. SteamInterface.Update must be pumped here because the
                // dismiss flag is only set from inside a callback.
                while (bGamepadTextInputDismissed == false)
                {
                    //Pump callbacks so the dismiss event can arrive
                    SteamInterface.Update();
                }
            }

            return utils.GetEnteredGamepadTextInput().Text;
        }


        public Texture2D GetTextureFromSteamID(SteamID steamId)
        {
            var steam = SteamInterface.Friends;
            var util = SteamInterface.Utils;

            // An invalid handle, or a failed size query, makes the method return null.
            var image = steam.GetLargeFriendAvatar(steamId);
            uint width, height;

            if (image.IsValid && util.GetImageSize(image, out width, out height))
            {
                Texture2D avatar = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, true);
                // Each Color32 is 4 bytes, which matches the width*height*4 byte size passed to
                // GetImageRGBA.
                Color32[] pixels = new Color32[width * height];

                GCHandle arrayHandle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
                try
                {
                    IntPtr pvData = Marshal.UnsafeAddrOfPinnedArrayElement(pixels, 0);
                    if (util.GetImageRGBA(image, pvData, (int)(width * height) * 4))
                    {
                        //Mirror
                        for (int w = 0; w < width; w++)
                            for (int h = 0; h < height / 2; h++)
                            {
                                // Swaps row h with row height-1-h, flipping the image vertically,
                                // since Unity textures start at the bottom row and Steam's RGBA
                                // data starts at the top. For a height of 64, row 0 swaps with row
                                // 63 and the loop stops before row 32; with an odd height the
                                // middle row stays in place.
                                Color32 source = pixels[w + width * h];
                                pixels[w + width * h] = pixels[w + width * (height - 1 - h)];
                                pixels[w + width * (height - 1 - h)] = source;
                            }

                        avatar.SetPixels32(pixels);
                        avatar.Apply();
                    }
                }
                finally
                {

                    //Unpin the handle
                    arrayHandle.Free();
                }

                // Returned even when GetImageRGBA failed, in which case its pixels were never set.
                return avatar;
            }
            return null;
        }

        #region Steam Runtime
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (SteamInterface != null)
            {
                // Without this per-frame pump, none of the subscribed Steam events would fire.
                SteamInterface.Update();
            }
        }

        void OnDestroy()
        {
            // Only the current singleton cleans up here. OnApplicationQuit cleans up
            // unconditionally, and a second Cleanup is a no-op because SteamInterface is already
            // null.
            if (instance == this)
            {
                instance = null;
                Cleanup();
            }
        }

        void OnApplicationQuit()
        {
            Cleanup();
        }

        void Cleanup()
        {
            if (SteamInterface != null)
            {
                // Release manually allocated memory
                Marshal.FreeHGlobal(AuthTicket);

                // In the editor only the managed resources are released; a built player shuts the
                // Steam API down.
                if (Application.isEditor)
                {
                    SteamInterface.ReleaseManagedResources();
                }
                else
                {
                    SteamInterface.Shutdown();
                }
                // Nulling the interface makes repeated Cleanup calls harmless and lets a later
                // Initialize create the interface again.
                SteamInterface = null;
            }
        }

        /// <summary>
        /// Unmanaged ticket buffer allocated in Initialize and released in Cleanup.
        /// </summary>
        private IntPtr AuthTicket;
        private uint PcbTicket = 0;
        /// <summary>
        /// Holds the enum's default value until Initialize sets it.
        /// </summary>
        private UserHasLicenseForAppResult HasLicense;


        #endregion // unity stuff

    }
}
