/*
 * Drives the hub overlay: splasher count, the current mode label, LB/RB cycling between Standard
 * and TimeAttack, and the score and mode description panels for the door or speedrun vortex the
 * player stands at. Update decides which panels show. LateUpdate then places them near
 * playerInFrontPosition, projected from the player camera to the HUD camera, and points an
 * off-screen arrow at newDoorPosition. A mode switch also flips unlocked doors and toggles their
 * LEDs.
 */
using UnityEngine;
using CysaTra.Inputs;

public class HubHUD : HUDLayer
{
    public static HubHUD Instance;

    [Header("Splasher Count")]
    public TextMesh splasherText;
    public GameObject splasherCount;

    [Header("Mode")]
    public GameObject mode;
    public TextMesh modeText;
    private const int MaxMode = 1;

    [Header("Arrow")]
    public GameObject arrow;
    private Vector3 originInWorld;
    /// <summary>
    /// Viewport centre; its z is overwritten each frame with the camera distance before conversion
    /// to world space.
    /// </summary>
    private Vector3 origin = new Vector3(0.5f, 0.5f, 0f);
    private Vector2 min;
    private Vector2 max;

    private Vector2 pos;
    private Vector2 intersect;

    /// <summary>
    /// Vector3.zero means no target, and LateUpdate then leaves the arrow as it is.
    /// </summary>
    public Vector3 newDoorPosition { get; set; }
    private Vector3 destination;
    public Vector3 playerInFrontPosition { get; set; }
    private Vector3 panelOffset;
    private Vector3 scorePosition;
    /// <summary>
    /// Offsets in HUD world units from the projected panel anchor.
    /// </summary>
    const float ScoreOffset = 10f;
    const float DescOffset = 24f;


    void Awake()
    {
        Instance = this;
        splasherText.text = GameActor.GD.GetGameRescuedSplashersCount() + "/" + GameActor.GD.GetTotalSplashersToRescueInGame();
        // Modes above TimeAttack hide the mode selector for the whole scene, and Update returns at
        // once for them.
        if (GameManager.Mode > GameMode.TimeAttack)
            mode.SetActive(false);
    }

    void Update()
    {
        if (GameManager.Mode > GameMode.TimeAttack)
            return;

        // The mode label stays visible only while menu inputs are unlocked, and its text is
        // refreshed each time it reappears.
        if (mode.activeInHierarchy == GUI.IngameMenuInputLocked)
        {
            mode.SetActive(!GUI.IngameMenuInputLocked);
            if (mode.activeInHierarchy)
                RefreshModeText();
        }

        if (!IsActive)
            return;

        if (!GameActor.GM.GameGUI.IngameMenuInputLocked)
        {
            if (InputGamePadMgr.GetButtonDown(InputGamepadButton.LB))
            {
                // Wraps around: stepping below Standard goes to TimeAttack and stepping above
                // TimeAttack goes back to Standard, so only modes in that range can be chosen
                // here.
                GameManager.Mode = (GameMode)((int)GameManager.Mode - 1);
                if (GameManager.Mode < GameMode.Standard)
                    GameManager.Mode = GameMode.TimeAttack;

                PlayChangeModeFeedback();
            }
            if (InputGamePadMgr.GetButtonDown(InputGamepadButton.RB))
            {
                GameManager.Mode = (GameMode)((int)GameManager.Mode + 1);
                if (GameManager.Mode > GameMode.TimeAttack)
                    GameManager.Mode = GameMode.Standard;

                PlayChangeModeFeedback();
            }
        }


        // With input locked or nothing in front of the player, both panels close.
        if (GameActor.GM.GameGUI.IngameMenuInputLocked || (!Door.PlayerInFront && !SpeedrunVortex.PlayerInFront))
        {
            if (UIScorePanel.Instance.IsActive)
                UIScorePanel.Instance.Show(false);
            if (UIModeDescription.Instance.IsActive)
                UIModeDescription.Instance.Show(false);

            return;
        }
        if(Door.PlayerInFront)
        {
            // Standard mode shows no door panels.
            if (GameManager.Mode == GameMode.Standard)
            {
                if (UIScorePanel.Instance.IsActive)
                    UIScorePanel.Instance.Show(false);
                if (UIModeDescription.Instance.IsActive)
                    UIModeDescription.Instance.Show(false);

                return;
            }

            // A locked door shows the time attack description instead of scores.
            if( Door.PlayerInFront.Locked )
            {
                if (!UIModeDescription.Instance.IsActive)
                {
                    UIModeDescription.Instance.SetupText(GameMode.TimeAttack);
                    UIModeDescription.Instance.Show(true);
                }
                if (UIScorePanel.Instance.IsActive)
                    UIScorePanel.Instance.Show(false);
            }
            else
            {
                if (UIModeDescription.Instance.IsActive)
                    UIModeDescription.Instance.Show(false);

                if (!UIScorePanel.Instance.IsActive)
                {
                    // Scores are refreshed only when the panel opens, for the mode current at that
                    // moment.
                    UIScorePanel.Instance.Refresh(Door.PlayerInFront.levelMetaData, GameManager.Mode, true);
                    UIScorePanel.Instance.Show(true);
                }
            }
        }
        else if( SpeedrunVortex.PlayerInFront )
        {
            if (!UIModeDescription.Instance.IsActive)
            {
                UIModeDescription.Instance.SetupText(SpeedrunVortex.PlayerInFront.speedrunMode);
                UIModeDescription.Instance.Show(true);
            }

            if (!UIScorePanel.Instance.IsActive)
            {
                UIScorePanel.Instance.Refresh(GameActor.GD.GetSpeedrunMetaData(SpeedrunVortex.PlayerInFront.speedrunMode), SpeedrunVortex.PlayerInFront.speedrunMode, true);
                UIScorePanel.Instance.Show(true);
            }
        }
    }

    void LateUpdate()
    {
        // Position Panels from door
        if (UIScorePanel.Instance.IsActive || UIModeDescription.Instance.IsActive)
        {
            if (Door.PlayerInFront || SpeedrunVortex.PlayerInFront)
            {
                // Projects the target into the player camera's viewport, then back into world
                // space on the HUD camera at the distance to its z = 0 plane.
                destination = PlayerCamera.Instance.Camera.WorldToViewportPoint(playerInFrontPosition);
                panelOffset = Door.PlayerInFront ? Door.PlayerInFront.offset_ScorePanel : SpeedrunVortex.PlayerInFront.offset_ScorePanel;

                destination = HUD.Instance.hudCamera.ViewportToWorldPoint(new Vector3(destination.x, destination.y, -HUD.Instance.hudCamera.transform.position.z));

                // Si le panel n'est pas centré, alors il en prend une direction et le mode description se décale
                scorePosition = new Vector3(destination.x + (panelOffset.y == 0 ? Mathf.Sign(panelOffset.x) : 0) * ScoreOffset,
                                            destination.y + (panelOffset.y != 0 ? Mathf.Sign(panelOffset.y) : 0) * ScoreOffset,
                                            destination.z);
                // Offset (-1, 0) puts the score panel 10 units left and the description 24 units
                // left; with a nonzero y the score panel moves 10 units straight up or down and
                // the description 10 units diagonally. Unity's Mathf.Sign(0) is 1, so (0, 0)
                // shifts right. Without a score panel the description takes the score position.
                if (UIScorePanel.Instance.IsActive)
                {
                    UIScorePanel.Instance.transform.position = scorePosition;
                    if (UIModeDescription.Instance.IsActive)
                        UIModeDescription.Instance.transform.position = new Vector3(destination.x + Mathf.Sign(panelOffset.x) * (panelOffset.y == 0 ? DescOffset : ScoreOffset),
                                                                                    destination.y + (panelOffset.y != 0 ? Mathf.Sign(panelOffset.y) * ScoreOffset : 0),
                                                                                    destination.z);
                }
                else
                    UIModeDescription.Instance.transform.position = scorePosition;
            }
        }

        // Position Arrow
        if (newDoorPosition == Vector3.zero)
            return;

        // The arrow shows only outside time attack, and only while the target door is off screen.
        if (!GameManager.Instance.IsOnScreen(newDoorPosition) && GameManager.Mode != GameMode.TimeAttack)
        {
            origin.z = -PlayerCamera.Instance.Camera.transform.position.z;
            originInWorld = PlayerCamera.Instance.Camera.ViewportToWorldPoint(origin);
            destination = PlayerCamera.Instance.Camera.WorldToViewportPoint(newDoorPosition);


            arrow.transform.up = (newDoorPosition - originInWorld).normalized;
            arrow.SetActive(true);


            // The arrow stays inside a viewport box from 0.15 to 0.85. The line from the screen
            // centre to the door is first intersected with the box's bottom or top edge, depending
            // on whether the door is below or above the centre, and the hit is kept only when it
            // falls strictly inside the box horizontally.
            min = new Vector2(0.15f, 0.15f);
            max = new Vector2(0.85f, 0.85f);

            pos.x = 0;
            pos.y = 0;
            if (newDoorPosition.y < originInWorld.y)
            {
                intersect = Ferr2D_Path.LineIntersectionPoint(new Vector2(max.x, min.y), min, (Vector2)origin, (Vector2)destination);
                if (intersect.x > min.x && intersect.x < max.x)
                {
                    pos = intersect;
                }
            }
            else
            {
                intersect = Ferr2D_Path.LineIntersectionPoint(new Vector2(min.x, max.y), max, (Vector2)origin, (Vector2)destination);
                if (intersect.x > min.x && intersect.x < max.x)
                {
                    pos = intersect;
                }
            }

            // A zero pos means the horizontal edge missed, so the right or left edge is used
            // instead.
            if (pos == Vector2.zero)
            {
                if (newDoorPosition.x > originInWorld.x)
                {
                    pos = Ferr2D_Path.LineIntersectionPoint(max, new Vector2(max.x, min.y), (Vector2)origin, (Vector2)destination);
                }
                else
                {
                    pos = Ferr2D_Path.LineIntersectionPoint(min, new Vector2(min.x, max.y), (Vector2)origin, (Vector2)destination);
                }
            }

            // The box position in viewport terms is mapped onto the HUD camera's full view, so pos
            // (0.85, 0.5) lands 85% across and halfway up.
            min = (Vector2)HUD.Instance.hudCamera.ViewportToWorldPoint(new Vector3(0f, 0f, -HUD.Instance.hudCamera.transform.position.z));
            max = (Vector2)HUD.Instance.hudCamera.ViewportToWorldPoint(new Vector3(1f, 1f, -HUD.Instance.hudCamera.transform.position.z));

            arrow.transform.position = new Vector3(Mathf.Lerp(min.x, max.x, pos.x), Mathf.Lerp(min.y, max.y, pos.y), 0f);
        }
        else
            arrow.SetActive(false);
    }
    /// <summary>
    /// The splasher count is hidden in time attack.
    /// </summary>
    private void RefreshModeText()
    {
        modeText.text = Data.ModeStrings[(int)GameManager.Mode].GetString();
        splasherCount.SetActive(GameManager.Mode != GameMode.TimeAttack );
    }
    /// <summary>
    /// Shows the new mode's name, plays its sound from modeChangeSounds at the same index and locks
    /// in-game menu input for one second.
    /// </summary>
    private void PlayChangeModeFeedback()
    {
        int i = (int)GameManager.Mode;
        string str = Data.ModeStrings[i].GetString();
        HUD.Instance.PlayShowUpFast(str);
        GUI.LockIngameMenuInputsWhile(1f);
        GameActor.GM.AudioManager.PlayFX(Data.modeChangeSounds[i]);

        // Every door that is not locked flips, and it shows its LEDs in any mode but time attack.
        foreach (Door door in Hub.Instance.doors)
        {
            if (door.State != HubDoorState.Locked)
            {
                door.FlipShort();
                door.ShowLeds( GameManager.Mode != GameMode.TimeAttack );
            }
        }
    }
}
