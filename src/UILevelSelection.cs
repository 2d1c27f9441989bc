/*
 * Shows the level-select panel. When it is enabled, it marks the HUD as waiting for confirmation,
 * focuses the close button and fills one entry per child of levelButtons from GameData, pairing
 * child i with LevelMetaDataList[i]. Closing by Back, Backspace or Action_Close only deactivates
 * the object, and OnDisable then clears the flag. Action_LoadLevel finds which level button is
 * selected, resets hub state and, in time-attack mode, stores that level's personal best for the
 * score panel. It then loads the scene at the current build index plus the button's position plus
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using CysaTra.Inputs;

public class UILevelSelection : MonoBehaviour
{
    public static UILevelSelection Instance;

    public GameObject defaultButton;
    public Transform levelButtons;
    public Text completionText;


    void Awake()
    {
        // Hiding in Awake means the buttons are filled only when the panel is later shown, through
        // OnEnable.
        Instance = this;
        Show(false);
    }

    void SetupButtonsContent()
    {
        AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_secretaire_confirmation, 6);
        
        // Completion is a whole percentage. Below 100 it replaces the '|' placeholder in the first
        // standard string, so 42 turns '|' into '42'. At 100 or more the seventh standard string
        // is used instead.
        int level_codeComplete = GameData.Instance.GetCompletion();

        if (level_codeComplete < 100)
            completionText.text = HubSecretaire.Instance.standardStrings[0].GetString().Replace("|", string.Empty + level_codeComplete);
        else
            completionText.text = HubSecretaire.Instance.standardStrings[6].GetString();

        // The loop runs over the button children, so LevelMetaDataList must hold at least as many
        // entries as levelButtons has children.
        for (int i = 0; i < levelButtons.childCount; i++)
        {
            LevelMetaData lmd = GameData.Instance.LevelMetaDataList[i];
            LevelData ld = GameData.Instance.GetLevelData(lmd.SceneName);
            LevelSelectionButton lsb = levelButtons.GetChild(i).GetComponent<LevelSelectionButton>();
            // In time-attack mode a level stays non-interactable while its splasher at index 6 has
            // not been rescued; other modes skip this check.
            bool missingSplasher = GameManager.Mode == GameMode.TimeAttack ? !ld.RescuedSplashers[6] : false;

            // The label is two digits from the one-based index: i = 4 gives '05' and i = 11 gives
            // '12'.
            lsb.levelNumber.text = ((i + 1 < 10) ? "0" : string.Empty) + (i + 1);

            if (ld.ActualState >= HubDoorState.Unlocked && !missingSplasher)
            {
                lsb.GetComponent<Button>().interactable = true;
            }
            else
            {
                lsb.GetComponent<Button>().interactable = false;

                // Only levels below Unlocked are masked and skip the rest of the loop. A level
                // blocked only by the missing splasher falls through and still shows its details.
                if (ld.ActualState < HubDoorState.Unlocked)
                {
                    lsb.levelName.text = "??????????";
                    lsb.personalBest.text = string.Empty;
                    for (int j = 0; j < lsb.splashers.Length; j++)
                        lsb.splashers[j].enabled = false;
                    for (int j = 0; j < lsb.medals.Length; j++)
                        lsb.medals[j].enabled = false;
                    continue;
                }
            }

            lsb.levelName.text = lmd.LevelName.GetString();

            // Only rescued splashers get their icon sprite; the others keep whatever sprite the
            // image already has.
            for (int j = 0; j < lsb.splashers.Length; j++)
            {
                if (ld.RescuedSplashers[j])
                    lsb.splashers[j].sprite = HUD.Instance.splasherIconSprites[j];
            }

            float personalBest = ld.GetPersonalBest(GameMode.TimeAttack);

            lsb.personalBest.text = GameData.FloatTimeToString(personalBest);

            // Slot m stands for medal value m + 1 and shows that medal's sprite when the earned
            // medal is at least that high, otherwise the empty medal sprite. For example, an
            // earned value of 2 fills slots 0 and 1.
            Medal medal = lmd.GetMatchingMedal(personalBest);
            for (int m = 0; m < lsb.medals.Length; m++)
            {
                Medal compareToMedal = (Medal)(m + 1);
                lsb.medals[m].sprite = medal >= compareToMedal ? GameData.Instance.GetMedalSprite(compareToMedal,false) : GameData.Instance.GetMedalSprite(Medal.None,false);
            }
            // The last medal image is hidden unless the Dev medal was earned.
            if (medal != Medal.Dev)
                lsb.medals[lsb.medals.Length - 1].gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        HUD.WaitingConfirmation = false;
    }

    void OnEnable()
    {
        HUD.WaitingConfirmation = true;

        // Each time the panel opens, focus goes to the child named Button_Close.
        HUD.Instance.SetUISelectedObject(transform.FindChild("Button_Close").gameObject);

        SetupButtonsContent();
    }

    public void Show(bool yes)
    {
        gameObject.SetActive(yes);
    }

    public void SwitchActive()
    {
        Show(!gameObject.activeInHierarchy);
    }

    void Update()
    {
        if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Back) || Input.GetKeyDown(KeyCode.Backspace))
        {
            AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClick);
            Action_Close();
        }
    }

    public void Action_Close()
    {
        Show(false);
    }

    public void Action_LoadLevel()
    {
        for (int i = 0; i < levelButtons.childCount; i++)
        {
            // The selected button's sibling index i picks both the metadata entry and the scene to
            // load.
            if (HUD.Instance.eventSystem.currentSelectedGameObject == levelButtons.GetChild(i).gameObject)
            {
                Door.UnlockingDoor = false;
                // In time-attack mode the personal best read here becomes UIScorePanel.InitialPB.
                // Refresh later compares it with the new result to detect a changed medal.
                Hub.OldMedal = null;

                if (GameManager.Mode == GameMode.TimeAttack)
                {
                    LevelMetaData lmd = GameData.Instance.LevelMetaDataList[i];
                    LevelData ld = GameData.Instance.GetLevelData(lmd.SceneName);
                    UIScorePanel.InitialPB = ld.GetPersonalBest(GameMode.TimeAttack);
                }
                // Level buttons must follow the same order as their scenes after the current one
                // in the build settings. For example, from build index 3 the first button loads
                // index 4.
                HUD.Instance.LoadSceneWithRitual(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + i + 1, true, false);
            }
        }
    }
}
