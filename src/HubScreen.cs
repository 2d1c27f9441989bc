/*
 * Panel in the hub for the door the player stands in front of. It shows the level title and
 * splasher icons when the door is open (in time attack, only once the level is finished), and it
 * shows the best time and medals only in time attack on a finished level. Visibility is driven by
 * Animator states, and Instance is set in Start.
 */
using UnityEngine;

public class HubScreen : GameActor
{
    public static HubScreen Instance;

    public TextMesh levelName;
    public TextMesh bestTime;
    public GameObject basics;
    public Animator[] splasherIcons;
    public SpriteRenderer[] medals;

    private Animator anim;

    public override void ResetActor()
    {
    }
    
    protected override void Start()
    {
        base.Start();
        Instance = this;
        anim = GetComponent<Animator>();
        anim.Play("Hidden");
    }

	public void Hide()
    {
        anim.Play("Hide");
    }

    public void Show()
    {
        anim.Play("Show");
    }

    public void Refresh()
    {
    }

    public void SetLevel(LevelMetaData level)
    {
        // The door state comes from Door.PlayerInFront, not from the level argument, and the
        // rescued flags come from GD.CurrentLevelData.
        HubDoorState state = Door.PlayerInFront.State;
        
        if (state != HubDoorState.Locked && (state == HubDoorState.Finished || GameManager.Mode != GameMode.TimeAttack))
        {
            levelName.gameObject.SetActive(true);

            bool[] rescuded = GD.CurrentLevelData.RescuedSplashers;

            // One icon is set per entry in the rescued array; icons past its length keep whatever
            // active state they already had.
            for (int i = 0; i < rescuded.Length; i++)
            {
                splasherIcons[i].gameObject.SetActive(true);

                splasherIcons[i].Play(rescuded[i] ? "SavedIdle" : "NotSavedIdle");
            }
        }
        else
        {
            levelName.gameObject.SetActive(false);

            for (int i = 0; i < splasherIcons.Length; i++)
            {
                splasherIcons[i].gameObject.SetActive(false);
            }
        }

        if (GameManager.Mode == GameMode.TimeAttack && state == HubDoorState.Finished)
        {
            basics.transform.localPosition = Vector3.zero;

            bestTime.gameObject.SetActive(true);

            medals[0].gameObject.SetActive(true);
            medals[1].gameObject.SetActive(true);
            medals[2].gameObject.SetActive(true);
            medals[3].gameObject.SetActive(true);

            // A medal still showing the silhouette sprite is tinted green and any other medal
            // white; medals[3] is shown but never tinted.
            medals[0].color = medals[0].sprite == GD.HubData.MedalSilhouette_Sprite ? Color.green : Color.white;
            medals[1].color = medals[1].sprite == GD.HubData.MedalSilhouette_Sprite ? Color.green : Color.white;
            medals[2].color = medals[2].sprite == GD.HubData.MedalSilhouette_Sprite ? Color.green : Color.white;
        }
        else
        {
            // In every other case the basics group is moved down 3 units while the time and medals
            // are hidden.
            basics.transform.localPosition = Vector3.down * 3;

            bestTime.gameObject.SetActive(false);

            medals[0].gameObject.SetActive(false);
            medals[1].gameObject.SetActive(false);
            medals[2].gameObject.SetActive(false);
            medals[3].gameObject.SetActive(false);
        }
    }
}
