/*
 * Mirrors the level's splashers on the HUD and records which ones were rescued. When the mode has
 * no collectables, Awake disables the component without setting Instance. Start subscribes to each
 * splasher's Rescue event and marks splashers saved in earlier runs, both on the splashers and on
 * the HUD. SaveScore merges this run's rescues with earlier ones into CurrentLevelData, and
 * FullScore reports whether every splasher counts as rescued.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Object = UnityEngine.Object;

public class VictimeManager : GameActor
{
    public const int SplasherCount = 7;
    public static VictimeManager Instance;

    public List<Splasher> splashers;

    public override void ResetActor()
    {
        if (!GameManager.HasCollectables)
            return;

        StartCoroutine(CoroutineResetSplasherIcons());
    }

    IEnumerator CoroutineResetSplasherIcons()
    {
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < splashers.Count; i++)
        {
            // After an end-of-frame wait, each HUD icon is set by priority: Dead first, then
            // Saved, then AlreadySaved, otherwise NotSaved.
            HUD.Instance.SetSplasherState(i, splashers[i].Dead ? SplasherState.Dead : splashers[i].Rescued ? SplasherState.Saved : splashers[i].AlreadySaved ? SplasherState.AlreadySaved : SplasherState.NotSaved, false);
        }
    }

    void Awake()
    {
        if (!GameManager.HasCollectables)
        {
            enabled = false;
            return;
        }

        Instance = this;
    }

    protected override void Start()
    {
        base.Start();

        foreach (Splasher s in splashers)
            if (s)
                s.Rescue += OnSplasherRescued;

        if (splashers.Count == 0)
            return;

        if (!GameManager.HasCollectables)
            return;

        // This loop uses the fixed SplasherCount of 7, not splashers.Count, so both the list and
        // RescuedSplashers need at least seven entries.
        for (int i = 0; i < SplasherCount; ++i)
        {
            splashers[i].AlreadySaved = GD.CurrentLevelData.RescuedSplashers[i];

            if (splashers[i].AlreadySaved)
                HUD.Instance.SetSplasherState(i, SplasherState.AlreadySaved, true);
        }
    }

    private void OnSplasherRescued(Splasher v)
    {
        // The HUD slot is the splasher's index in the list. A Rescue event from a dead splasher
        // shows it as Dead.
        HUD.Instance.SetSplasherState(splashers.IndexOf(v), v.Dead ? SplasherState.Dead : SplasherState.Saved, true);
    }

    public void SaveScore()
    {
        bool[] rescued = new bool[splashers.Count];

        int rescuedCount = 0;

        for (int i = 0; i < splashers.Count; ++i)
        {
            rescued[i] = splashers[i].Rescued || splashers[i].AlreadySaved;
            if (rescued[i])
                ++rescuedCount;
        }

        // OldMedal gets the hub's Uncomplete sprite only when the last splasher is saved now but
        // not in the stored data; otherwise it is null. This must read the stored array before the
        // next line replaces it.
        Hub.OldMedal = rescued[splashers.Count - 1] && !GD.CurrentLevelData.RescuedSplashers[splashers.Count - 1] ? GD.HubData.Uncomplete_Sprite : null;
        
        GD.CurrentLevelData.RescuedSplashers = rescued;
    }

    public bool FullScore
    {
        get
        {
            int ret = 0;
            for (int i = 0; i < splashers.Count; ++i)
            {
                if (splashers[i].Rescued || splashers[i].AlreadySaved)
                    ++ret;
            }

            // Splashers saved in earlier runs count too, so an empty list also returns true.
            return ret == splashers.Count;
        }
    }
}
