/*
 * Gives the game one static gamepad API over Rewired player 0 and Unity's legacy Input, covering
 * axis values, held and pressed buttons, and one-shot "down" edges. Setup is lazy: the first axis
 * or button query calls SetupRewired, which fetches player 0, hooks the controller connect and
 * pre-disconnect events and sets a 0.3 left-stick dead zone, which the connect, disconnect and
 * assign paths re-apply. The two GamePadToRewired overloads turn names and buttons into Rewired
 * action ids, Horizontal and Vertical read platform-specific Unity axes instead, and buttons also
 * accept keyboard keys. Edge detection depends on LateUpdate running once per frame after other
 * input reads: it stores each tracked name's quantized state in axisDownDic and change flags in
 * consumedInputDown, which GetAxisDown compares against or reads during the next frame.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System;
using CysaTra.AOT.Linq;
using CysaTra.Main;
using UnityEngine;
using System.Linq;

namespace CysaTra.Inputs
{
    public static class InputGamePadMgr
    {
        #region Memory

        /// <summary>
        /// Entry i is the name of button value i: LateUpdate's button loop pairs
        /// (InputGamepadButton)i with entry i, and GetAxisDown treats any name found here as a
        /// button and every other name as an axis. The last entry, None, lies outside the 12 slots
        /// LateUpdate polls.
        /// </summary>
        static string[] GamepadButtonToString = { "Action", "Back", "Menu", "AltAction", "Start", "Select", "LB", "RB", "LT", "RT", "LeftStickClick", "RightStickClick", "None" };
        /// <summary>
        /// Animator.StringToHash values of the names, filled once by LateUpdate; its size must stay
        /// equal to GamepadButtonToString.Length or that fill loop runs past the end.
        /// </summary>
        static int[] FastGamepadButtonToString = new int[13];
        /// <summary>
        /// When true, Horizontal and Vertical read the _QW axis variants even when the language is
        /// French.
        /// </summary>
        public static bool ForceWASD = false;
        /// <summary>
        /// Hashes of LeftStickX and LeftStickY, set once in LateUpdate, let it pick the 0.05
        /// threshold by comparing ints instead of strings.
        /// </summary>
        static int LeftStickXNameHash = 0;
        static int LeftStickYNameHash = 0;
        /// <summary>
        /// Set after the first LateUpdate fills the hash fields, so they are computed only once.
        /// </summary>
        static bool AxisConverteds;

        #endregion Memory
        #region Events

        // Fallback in case we lose all controllers to prevent crash
        public delegate void OnControllerUnavailableEvent();
        /// <summary>
        /// Raised from the pre-disconnect handler when Rewired reports no joysticks; when it fires,
        /// it fires before OnControllerDisconnected.
        /// </summary>
        public static event OnControllerUnavailableEvent OnNoControllerAvailable;

        public delegate void OnControllerAvailableEvent(int JoystickIndex);
        /// <summary>
        /// Raised from the connect handler with the argument 0, not the connected controller's id.
        /// </summary>
        public static event OnControllerAvailableEvent OnControllerConnected;
        /// <summary>
        /// Raised from the pre-disconnect handler with the departing controller's id.
        /// </summary>
        public static event OnControllerAvailableEvent OnControllerDisconnected;

        #endregion Events
        #region TemporalKludge

        static Vector3 prevMousePosition;

        /// <summary>
        /// Last quantized state per tracked name: -1, 0 or 1 for axes, 0 or 1 for buttons.
        /// GetAxisDown adds names seeded with 0, and only LateUpdate changes the values.
        /// </summary>
        static Dictionary<string, int> axisDownDic;

        /// <summary>
        /// Per-name edge record written by LateUpdate: consumable is true only for the frame after
        /// the state changed, and the two direction flags say which way it changed; both false
        /// means it returned to 0.
        /// </summary>
        public class axisConsumption
        {
            public bool consumable;
            public bool isdownpositive;
            public bool isdownnegative;
        }
        /// <summary>
        /// Edge records keyed by the same names as axisDownDic; GetAxisDown reads them for button
        /// names only.
        /// </summary>
        static Dictionary<string, axisConsumption> consumedInputDown;

        #endregion TemporalKludge
        #region Setup

        /// <summary>
        /// Re-applies the left-stick dead zones to the joysticks player 0 already owns.
        /// </summary>
        public static void SetupRewiredController()
        {
            ApplyControllerMapping();
        }

        /// <summary>
        /// Rewired id of the controller that last had Start or Action active, recorded in
        /// LateUpdate and zeroed by ResetPairingData.
        /// </summary>
        static UInt64 m_lastUsedControllerId = 0;
        /// <summary>
        /// Written only by SetActiveController and ResetPairingData.
        /// </summary>
        static int m_activeControllerIndex = 0;
        /// <summary>
        /// When true, AssignJoystickID keeps existing assignments and newly connected controllers
        /// are added to player 0 automatically.
        /// </summary>
        static bool m_shouldAcceptAllJoysticks = false;

        public static bool IsAcceptingAllJoysticks()
        {
            return m_shouldAcceptAllJoysticks;
        }

        /// <summary>
        /// Rewired player 0, read by every query; null until SetupRewired runs, and fetched again
        /// by the connect and disconnect handlers.
        /// </summary>
        public static Rewired.Player rewired;

        public static void SetupRewired()
        {
            rewired = ReInput.players.GetPlayer(0);

            // Removing the handlers first keeps repeated SetupRewired calls, which the lazy checks
            // in the query methods can trigger, from subscribing them twice; the catch discards
            // any exception from the removal.
            try
            {
                ReInput.ControllerConnectedEvent -= ReInput_ControllerConnectedEvent;
                ReInput.ControllerPreDisconnectEvent -= ReInput_ControllerDisconnectedEvent;
            }
            catch (Exception e)
            { }

            ReInput.ControllerConnectedEvent += ReInput_ControllerConnectedEvent;
            ReInput.ControllerPreDisconnectEvent += ReInput_ControllerDisconnectedEvent;

            // Applied here so joysticks player 0 already owns get the dead zones at setup.
            SetupRewiredController();
        }

        public static void SetActiveController(int JoystickID)
        {
            m_activeControllerIndex = JoystickID;
        }

        public static void AssignJoystickID( int JoystickID , CysaTra.Main.AccountUserDesc account = null)
        {
            // Takes the first Rewired controller whose id matches, so the code assumes one exists.
            // Unlike the query methods, this does not call SetupRewired first.
            Controller C = ReInput.controllers.Controllers.WhereNoJIT((x) => x.id == JoystickID).ElementAt(0);

            // Outside accept-all mode the new controller replaces all of player 0's current ones,
            // so only it drives input.
            if (m_shouldAcceptAllJoysticks == false)
            {
                rewired.controllers.ClearAllControllers();
            }
            rewired.controllers.AddController(C, true);

            // Re-applied so the added controller gets the 0.3 left-stick dead zone.
            ApplyControllerMapping();
        }

        public static void UnassignJoystickID(int JoystickID)
        {
            // Same lookup as AssignJoystickID; after removal the dead zones are re-applied to
            // whatever player 0 still owns.
            Controller C = ReInput.controllers.Controllers.WhereNoJIT((x) => x.id == JoystickID).ElementAt(0);
            rewired.controllers.RemoveController(C);

            ApplyControllerMapping();
        }

        /// <summary>
        /// Adds every controller Rewired reports to player 0 without clearing, but leaves
        /// m_shouldAcceptAllJoysticks unchanged, so controllers connected later are added only in
        /// accept-all mode.
        /// </summary>
        public static void MapAllJoysticks()
        {
            if (rewired == null)
                SetupRewired();

            foreach (Controller c in ReInput.controllers.Controllers)
            {
                rewired.controllers.AddController(c, true);
            }

            ApplyControllerMapping();
        }

        /// <summary>
        /// Changes only the flag: controllers already connected are not added here, only ones that
        /// connect afterwards, and AssignJoystickID stops clearing.
        /// </summary>
        public static void AcceptAllJoysticks()
        {
            if (rewired == null)
                SetupRewired();

            m_shouldAcceptAllJoysticks = true;
        }

        public static void DeclineAllJoysticks()
        {
            if (rewired == null)
                SetupRewired();

            m_shouldAcceptAllJoysticks = false;
        }

        /// <summary>
        /// Needs rewired to be set; unlike most public methods here it does not call SetupRewired
        /// first.
        /// </summary>
        public static void ClearAllJoysticks()
        {
            rewired.controllers.ClearAllControllers();
        }

        #endregion Setup
        #region Controller Status Events

        /// <summary>
        /// Reports the loss of all joysticks, announces the disconnect, then fetches player 0 again
        /// and re-applies dead zones to the controllers that remain.
        /// </summary>
        private static void ReInput_ControllerDisconnectedEvent(ControllerStatusChangedEventArgs obj)
        {
            if( ReInput.controllers.joystickCount <= 0 )
            {
                if (OnNoControllerAvailable != null && OnNoControllerAvailable.GetInvocationList().Length > 0)
                    OnNoControllerAvailable();
            }

            Controller DisconnectedController = ReInput.controllers.GetController(obj.controllerType, obj.controllerId);
            if (OnControllerDisconnected != null && OnControllerDisconnected.GetInvocationList().Length > 0)
                OnControllerDisconnected(obj.controllerId);

            rewired = ReInput.players.GetPlayer(0);

            ApplyControllerMapping();
        }

        /// <summary>
        /// Sets a 0.3 dead zone on the calibration axes whose indices GamePadToRewired gives for
        /// LeftStickX and LeftStickY, 0 and 1, on each joystick player 0 owns. Returns without
        /// effect if setup has not run.
        /// </summary>
        private static void ApplyControllerMapping()
        {
            if (rewired == null)
                return;

            if (rewired.controllers == null)
                return;

            // Probes joystick ids 0 to 7 only, so a joystick with a higher Rewired id keeps its
            // existing dead zones.
            for(int i = 0; i < 8; ++i)
            {
                if (rewired.controllers.GetController( ControllerType.Joystick , i) == null)
                    continue;
                if( rewired.controllers.GetController(ControllerType.Joystick, i) is ControllerWithAxes )
                {
                    CalibrationMap map = ( rewired.controllers.GetController(ControllerType.Joystick, i) as ControllerWithAxes ).calibrationMap;
                    map.GetAxis(GamePadToRewired("LeftStickX")).deadZone = 0.3f;
                    map.GetAxis(GamePadToRewired("LeftStickY")).deadZone = 0.3f;
                };
            }
        }

        /// <summary>
        /// Fires OnControllerConnected for every connection, but adds the controller to player 0
        /// and gives it dead zones only in accept-all mode; otherwise assignment is left to
        /// AssignJoystickID or MapAllJoysticks.
        /// </summary>
        private static void ReInput_ControllerConnectedEvent(ControllerStatusChangedEventArgs obj)
        {
            Controller ConnectedController = ReInput.controllers.GetController(obj.controllerType, obj.controllerId);
            if (OnControllerConnected != null && OnControllerConnected.GetInvocationList().Length > 0)
                OnControllerConnected(0);

            // event should be refreshed to add it back to the player assignment
            if ( m_shouldAcceptAllJoysticks == true)
            {
                rewired = ReInput.players.GetPlayer(0);
                rewired.controllers.AddController(obj.controllerType, obj.controllerId , true);
                ApplyControllerMapping();
            }
        }

        #endregion Controller Status Events
        #region PairJoysticks

        public static void ShiftStyleset()
        {

        }

        public static AccountUserDesc GetLastActiveControllerUser()
        {
            return null;
        }

        public static AccountUserDesc GetMainControllerUser()
        {
            return null;
        }

        public static int GetLastActiveControllerIndex()
        {
            return 0;
        }
        /// <summary>
        /// Zeroes the paired index held in Core along with the two controller fields here.
        /// </summary>
        public static void ResetPairingData()
        {
            Core.m_currentPairedControllerIndex = 0;
            m_lastUsedControllerId = 0;
            m_activeControllerIndex = 0;
        }

        public static int GetMainControllerIndex()
        {
            return 0;
        }

        #endregion PairJoysticks
        #region Axis

        public static bool AnyKeyDown()
        {
            return UnityEngine.Input.anyKeyDown;
        }

        /// <summary>
        /// Every name except Horizontal and Vertical is read from Rewired through GamePadToRewired,
        /// so only those two reach the platform branches below. SetupRewired is called lazily, and
        /// 0 is returned if player 0 still cannot be fetched.
        /// </summary>
        public static float GetAxisRaw(string AxisName)
        {
            if (rewired == null)
                SetupRewired();

            if (rewired == null)
                return 0;

            if (AxisName != "Horizontal" && AxisName != "Vertical")
                return rewired.GetAxisRaw(GamePadToRewired(AxisName));

            // On macOS the Unity axis name gets _OSX, then _QW unless the language is French and
            // ForceWASD is false: Horizontal reads Horizontal_OSX_QW in English and Horizontal_OSX
            // in French.
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXWebPlayer)
            {
                if (AxisName == "DPadY")
                {
                    return (UnityEngine.Input.GetKey(KeyCode.JoystickButton5) ? 1.0f : (UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton6) ? -1.0f : 0.0f));
                }
                else if (AxisName == "DPadX")
                {
                    return (UnityEngine.Input.GetKey(KeyCode.JoystickButton8) ? 1.0f : (UnityEngine.Input.GetKeyDown(KeyCode.JoystickButton7) ? -1.0f : 0.0f));
                }
                else
                    return UnityEngine.Input.GetAxisRaw(AxisName + "_OSX" + (( LanguageMgr.GetLangEnum() != GameLanguages.French || ForceWASD == true) && ( AxisName == "Vertical" || AxisName == "Horizontal") ? "_QW" : string.Empty ));
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer ||
                    Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.WindowsWebPlayer ||
                    Application.platform == RuntimePlatform.WSAPlayerARM ||
                    Application.platform == RuntimePlatform.WSAPlayerX64 ||
                    Application.platform == RuntimePlatform.WSAPlayerX86 ||
                    Application.platform == RuntimePlatform.LinuxPlayer)
            {

                if (AxisName == "DPadX" || AxisName == "DPadY")
                {
                    // XBOX ONE controller on Windows 10 trips the dpad values so use hardcoded
                    if (UnityEngine.Input.GetJoystickNames().Length > 0)
                    {
                        if (UnityEngine.Input.GetJoystickNames()[0].Contains("Xbox One For Windows") && SystemInfo.operatingSystem.Contains("Windows 10"))
                        {
                            return UnityEngine.Input.GetAxisRaw(AxisName + "_Win10");
                        }
                    }
                } 
                
                if( IsPS4Controller() )
                {
                    if( AxisName.Contains("RightStick") || AxisName.Contains("DPad") || AxisName.Contains("Trigger") )
                    {
                        return UnityEngine.Input.GetAxisRaw(AxisName + "_PS4");
                    }
                }

                // Windows, WSA and Linux use the bare name with the same _QW rule, so Vertical
                // reads Vertical_QW or Vertical.
                return UnityEngine.Input.GetAxisRaw(AxisName + (( LanguageMgr.GetLangEnum() != GameLanguages.French || ForceWASD == true ) && (AxisName == "Vertical" || AxisName == "Horizontal") ? "_QW" : string.Empty));
            }

            // Any other platform reports 0 for Horizontal and Vertical.
            return 0.0f;
        }

        /// <summary>
        /// Same name routing and suffix rules as GetAxisRaw, but returns Rewired's and Unity's
        /// smoothed values instead of raw ones.
        /// </summary>
        public static float GetAxis(string AxisName)
        {
            if (rewired == null)
                SetupRewired();

            if (rewired == null)
            {
                return 0;
            }

            if (AxisName != "Horizontal" && AxisName != "Vertical")
                return rewired.GetAxis(GamePadToRewired(AxisName));

            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXWebPlayer)
            {
                if (AxisName == "DPadY")
                {
                    return (UnityEngine.Input.GetKey(KeyCode.JoystickButton5) ? 1.0f : (UnityEngine.Input.GetKey(KeyCode.JoystickButton6) ? -1.0f : 0.0f));
                }
                else if (AxisName == "DPadX")
                {
                    return (UnityEngine.Input.GetKey(KeyCode.JoystickButton8) ? -1.0f : (UnityEngine.Input.GetKey(KeyCode.JoystickButton7) ? 1.0f : 0.0f));
                }
                else
                    return UnityEngine.Input.GetAxis(AxisName + "_OSX" + ((LanguageMgr.GetLangEnum() != GameLanguages.French || ForceWASD == true) && (AxisName == "Vertical" || AxisName == "Horizontal") ? "_QW" : string.Empty));
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer ||
                    Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.WindowsWebPlayer ||
                    Application.platform == RuntimePlatform.WSAPlayerARM ||
                    Application.platform == RuntimePlatform.WSAPlayerX64 ||
                    Application.platform == RuntimePlatform.WSAPlayerX86 ||
                    Application.platform == RuntimePlatform.LinuxPlayer)
            {

                if( IsPS4Controller() )
                {
                    if (AxisName.Contains("RightStick") || AxisName.Contains("DPad") || AxisName.Contains("Trigger"))
                    {
                        return UnityEngine.Input.GetAxis(AxisName + "_PS4");
                    }
                }

                return UnityEngine.Input.GetAxis(AxisName + (( LanguageMgr.GetLangEnum() != GameLanguages.French || ForceWASD == true ) && (AxisName == "Vertical" || AxisName == "Horizontal") ? "_QW" : string.Empty));
            }

            return 0.0f;
        }

        /// <summary>
        /// Quantizes with a 0.3 threshold that is exclusive: 0.3 gives 0, 0.31 gives 1, and -0.5
        /// gives -1.
        /// </summary>
        public static int GetNormalizedAxisRaw(string AxisName)
        {
            float AxisValue = GetAxisRaw(AxisName);
            return AxisValue > 0.3f ? 1 : (AxisValue < -0.3f ? -1 : 0);
        }
        /// <summary>
        /// Decided by the build platform alone, not by the connected hardware.
        /// </summary>
        public static bool IsPS4Controller()
        {
            if (Application.platform == RuntimePlatform.PS4)
            {
                return true;
            }

            return false;
        }
        public static bool IsXboxController()
        {
           return !IsPS4Controller();
        }

        /// <summary>
        /// True on every platform, since it ORs IsPS4Controller with its negation.
        /// </summary>
        public static bool IsController()
        {
            return IsPS4Controller() || IsXboxController();
        }

        /// <summary>
        /// Maps axis names to Rewired action ids; Horizontal and LeftStickX share 0, and Vertical
        /// and LeftStickY share 1. Any unlisted name also returns 0, so a misspelt name reads the
        /// left stick's X action.
        /// </summary>
        public static int GamePadToRewired(string axis)
        {
            switch (axis)
            {
                case "Horizontal":
                case "LeftStickX":
                    return 0;

                case "Vertical":
                case "LeftStickY":
                    return 1;

                case "RightStickX":
                    return 16;
                case "RightStickY":
                    return 17;
                    
                case "DPadX":
                    return 9;
                case "DPadY":
                    return 8;

                case "LeftTrigger":
                    return 12;
                case "RightTrigger":
                    return 13;
            }

            return 0;
        }

        /// <summary>
        /// Maps buttons to Rewired action ids; LT, RT and None have no case and return 0, the left
        /// stick X action id.
        /// </summary>
        public static int GamePadToRewired(InputGamepadButton button)
        {
            switch (button)
            {
                case InputGamepadButton.Action:
                    return 2;
                case InputGamepadButton.Back:
                    return 5;
                case InputGamepadButton.Menu:
                    return 4;
                case InputGamepadButton.AltAction:
                    return 3;
                case InputGamepadButton.Start:
                    return 6;
                    case InputGamepadButton.Select:
                    return 7;
                case InputGamepadButton.LB:
                    return 10;
                case InputGamepadButton.RB:
                    return 11;
                    case InputGamepadButton.LeftStickClick:
                    return 14;
                case InputGamepadButton.RightStickClick:
                    return 15;
            }

            return 0;
        }

        #endregion Axis
        #region Buttons

        public static bool GetButtonDown(InputGamepadButton button)
        {
            if (rewired == null)
                SetupRewired();

            if (rewired == null)
                return false;

            if (rewired.GetButtonDown(GamePadToRewired(button)))
                return true;

            if (button == InputGamepadButton.Action)
            {
                if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.K))
                    return true;
            }

            if (button == InputGamepadButton.Back)
            {
                if (Input.GetKeyDown(KeyCode.L))
                    return true;
            }

            if (button == InputGamepadButton.AltAction)
            {
                if (Input.GetKeyDown(KeyCode.J))
                    return true;
            }

            if (button == InputGamepadButton.Menu)
            {
                if (Input.GetKeyDown(KeyCode.I))
                    return true;
            }

            if (button == InputGamepadButton.Start)
            {
                if (Input.GetKeyDown(KeyCode.Return))
                    return true;
            }

            if (button == InputGamepadButton.Select)
            {
                if (Input.GetKeyDown(KeyCode.Backspace))
                    return true;
            }

            if (button == InputGamepadButton.RB)
            {
                if (Input.GetKeyDown(KeyCode.AltGr) || Input.GetKeyDown(KeyCode.RightAlt))
                    return true;
            }

            if (button == InputGamepadButton.LB)
            {
                if (Input.GetKeyDown(KeyCode.LeftAlt))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Held-state version of GetButtonDown with the same key list; LateUpdate polls it for
        /// every button, so these keys also produce GetAxisDown edges.
        /// </summary>
        public static bool GetButton(InputGamepadButton button)
        {
            if (rewired == null)
                SetupRewired();

            if (rewired == null)
                return false;

            if (rewired.GetButton(GamePadToRewired(button)))
                return true;

            if (button == InputGamepadButton.Action)
            {
                if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.K))
                    return true;
            }

            if (button == InputGamepadButton.Back)
            {
                if (Input.GetKey(KeyCode.L))
                    return true;
            }

            if (button == InputGamepadButton.AltAction)
            {
                if (Input.GetKey(KeyCode.J))
                    return true;
            }

            if (button == InputGamepadButton.Menu)
            {
                if (Input.GetKey(KeyCode.I))
                    return true;
            }

            if (button == InputGamepadButton.Start)
            {
                if (Input.GetKey(KeyCode.Return))
                    return true;
            }

            if (button == InputGamepadButton.Select)
            {
                if (Input.GetKey(KeyCode.Backspace))
                    return true;
            }

            if (button == InputGamepadButton.RB)
            {
                if (Input.GetKey(KeyCode.AltGr) || Input.GetKey(KeyCode.RightAlt))
                    return true;
            }

            if (button == InputGamepadButton.LB)
            {
                if (Input.GetKey(KeyCode.LeftAlt))
                {
                    return true;
                }
            }

            return false;
        }

        public static void Vibrate(float Low, float High)
        {
        }

        public static Quaternion GetGyroAxis()
        {
            return Quaternion.identity;
        }
        public static Vector3 GetGyroAngularVelocity()
        {
            return Vector3.zero;
        }
        public static Vector3 GetGyroAccel()
        {
            return Vector3.zero;
        }

        #endregion Buttons
        #region TemporalKludge

        /// <summary>
        /// Reports the press of this frame for this name (a button's as LateUpdate recorded it): 1,
        /// -1 or 0. Calling it again in the same frame gives the same value.
        /// </summary>
        public static int GetAxisDown(string AxisName)
        {
            // Created lazily here and in LateUpdate, whichever runs first.
            if (axisDownDic == null)
                axisDownDic = new Dictionary<string, int>();

            if (consumedInputDown == null)
                consumedInputDown = new Dictionary<string, axisConsumption>();

            // For an axis name, registering it makes LateUpdate track it from its next run; the 0
            // seed means an axis already held at 0.8 on its first query counts as a change and
            // returns 1.
            if (!axisDownDic.ContainsKey(AxisName))
                axisDownDic.Add(AxisName, 0);

            // An axis is read now and compared with the state LateUpdate kept last frame, so its
            // press is reported on its own frame, not one frame late.
            if (Array.IndexOf(GamepadButtonToString, AxisName) < 0)
            {
                float CurrAxis = GetAxisRaw(AxisName);
                // Left stick X and Y trip at 0.05 and other axes at 0.3, both bounds exclusive.
                float AButtonThreshold = (AxisName == "LeftStickX" || AxisName == "LeftStickY") ? 0.05f : 0.3f;
                int ValueCheck = CurrAxis > AButtonThreshold ? 1 : (CurrAxis < -AButtonThreshold ? -1 : 0);
                // Reports the new direction only when it differs from last frame's stored state,
                // so a reversal counts too: stored 1 and now -0.4 gives -1, stored 1 and now 0
                // gives 0. Stored state changes only in LateUpdate, so repeated calls in one frame
                // agree.
                return ValueCheck != axisDownDic[AxisName] ? ValueCheck : 0;
            }

            // Button trace: pressed during frame N, LateUpdate N stores 1 and opens the edge, so
            // calls in frame N+1 return 1; LateUpdate N+1 sees no change and closes it. A release
            // opens an edge with both flags false, which gives 0.
            if( consumedInputDown.ContainsKey( AxisName ) && consumedInputDown[AxisName].consumable )
            {
                int value = 0;
                if (consumedInputDown[AxisName].isdownpositive)
                {
                    value = 1;
                }
                else if (consumedInputDown[AxisName].isdownnegative)
                {
                    value = -1;
                }

                return value;
            }

            // Reached when the name has no edge record yet or its edge is not open this frame.
            return 0;
        }

        /// <summary>
        /// Must run once per frame after game code has read input: axisDownDic then holds this
        /// frame's state for the next frame's GetAxisDown calls, and button edges become visible to
        /// those calls.
        /// </summary>
        public static void LateUpdate()
        {
            if (consumedInputDown == null)
                consumedInputDown = new Dictionary<string, axisConsumption>();

            if (axisDownDic == null)
                axisDownDic = new Dictionary<string, int>();

            // First call only: hashes the button names and the two left-stick names for the int
            // comparisons below.
            if (AxisConverteds == false)
            {
                for (int i = 0; i < GamepadButtonToString.Length; ++i)
                {
                    FastGamepadButtonToString[i] = Animator.StringToHash( GamepadButtonToString[i] );
                }

                LeftStickXNameHash = Animator.StringToHash("LeftStickX");
                LeftStickYNameHash = Animator.StringToHash("LeftStickY");

                AxisConverteds = true;
            }
            // Snapshot of the keys, since the loop below writes to axisDownDic while walking these
            // names.
            List<string> axisKeys = new List<string>(axisDownDic.Keys);

            if (rewired != null)
            {
                // Records which controller is driving Start or Action right now; Action is checked
                // second, so it wins when both are active on different controllers.
                IList<Rewired.InputActionSourceData> current = rewired.GetCurrentInputSources(GamePadToRewired(InputGamepadButton.Start));
                if (current.Count > 0)
                {
                    m_lastUsedControllerId = (UInt64)current[0].controller.id;
                }

                current = rewired.GetCurrentInputSources(GamePadToRewired(InputGamepadButton.Action));
                if (current.Count > 0)
                {
                    m_lastUsedControllerId = (UInt64)current[0].controller.id;
                }

            }

            // Only names that some caller has passed to GetAxisDown are tracked here. A button name's
            // first GetAxisDown call returns 0, and tracking starts the following LateUpdate.
            foreach ( string A in axisKeys )
            {
                bool isInputAButton = false;
                int FastAName = Animator.StringToHash(A);
                // Compares only the first 12 hashes, so None is not treated as a button here;
                // matched names are handled by the button loop below instead.
                for (int i = 0; i < 12; ++i)
                {
                    if( FastGamepadButtonToString[i] == FastAName )
                    {
                        isInputAButton = true;
                    }
                }

                if( isInputAButton == true )
                {
                    continue;
                }

                float CurrAxis = GetAxisRaw(A);
                int ValueCheck = 0;
                float AButtonThreshold = 0.3f;

                if (FastAName == LeftStickXNameHash || FastAName == LeftStickYNameHash)
                {
                    AButtonThreshold = 0.05f;
                }

                if (CurrAxis > AButtonThreshold)
                {
                    ValueCheck = 1;
                }
                else if (CurrAxis < -AButtonThreshold)
                {
                    ValueCheck = -1;
                }
                else
                {
                    ValueCheck = 0;
                }
                  
                int dicVal = 0;

                if (!axisDownDic.ContainsKey(A))
                    axisDownDic.Add(A, 0);
                else
                    dicVal = axisDownDic[A];

                // On a change, stores the new state and opens a one-frame edge with its direction;
                // otherwise closes any edge left open from the previous frame.
                if (dicVal != ValueCheck)
                {
                    axisDownDic[A] = ValueCheck;

                    axisConsumption ax = null;
                    if (!consumedInputDown.ContainsKey(A))
                    {
                        ax = new axisConsumption();
                        consumedInputDown.Add(A, ax);
                    }
                    else
                    {
                        ax = consumedInputDown[A];
                    }
                    ax.isdownnegative = ValueCheck == -1 ? true : false;
                    ax.isdownpositive = ValueCheck == 1 ? true : false;
                    ax.consumable = true;
                }
                else
                {
                    axisConsumption ax = null;
                    if (!consumedInputDown.ContainsKey(A))
                    {
                        ax = new axisConsumption();
                        consumedInputDown.Add(A, ax);
                    }
                    else
                    {
                        ax = consumedInputDown[A];
                    }
                    ax.consumable = false;
                }
            }

            // Polls all 12 buttons every frame whether or not anyone asked for them, pairing
            // (InputGamepadButton)i with name i, so the enum's order from 0 must match
            // GamepadButtonToString.
            for ( int i = 0; i < 12; ++i)
            {
                bool CurrPress = GetButton((InputGamepadButton)i);
                string B = GamepadButtonToString[i];
                // Buttons store only 0 or 1, so isdownnegative stays false for them.
                int ValueCheck = CurrPress == true ? 1 : 0;

                if (!axisDownDic.ContainsKey(B))
                    axisDownDic.Add(B, 0);

                if (axisDownDic[B] != ValueCheck)
                {
                    axisDownDic[B] = ValueCheck;

                    axisConsumption ax = null;
                    if (!consumedInputDown.ContainsKey(B))
                    {
                        ax = new axisConsumption();
                        consumedInputDown.Add(B, ax);
                    }
                    else
                    {
                        ax = consumedInputDown[B];
                    }
                    ax.isdownnegative = ValueCheck == -1 ? true : false;
                    ax.isdownpositive = ValueCheck == 1 ? true : false;
                    ax.consumable = true;
                }
                else
                {
                    axisConsumption ax = null;
                    if (!consumedInputDown.ContainsKey(B))
                    {
                        ax = new axisConsumption();
                        consumedInputDown.Add(B, ax);
                    }
                    else
                    {
                        ax = consumedInputDown[B];
                    }
                    ax.consumable = false;
                }
            }
        }

        #endregion TemporalKludge
    }
}
