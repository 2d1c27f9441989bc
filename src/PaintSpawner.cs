/*
 * Lays paint along a straight segment from this object toward `to`. At each step it raycasts along
 * transform.up, stores each hit point as a node and asks GM to paint it, either all at once when
 * spawnOffscreen is set or as the node comes on screen. Setup, reset and checkpoint handling all
 * wait until GameManager exists, its overlay is available and the nodes are built. Goldink
 * spawners register with checkpoints and keep each spot's assist object, so nodes whose assist was
 * used are not repainted after a reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PaintSpawner : GameActor, CheckpointListener
{
    public GameObject to;
    public PaintType paintType;
    public bool spawnOffscreen;

    List<Node> nodes;

    /// <summary>
    /// Each spawner flips the shared flag at startup and copies it, so consecutive spawners start
    /// in opposite phases; Update flips update every frame, so spawners check visibility on
    /// alternating frames.
    /// </summary>
    static bool updateFlag = false;
    bool update = false;
    /// <summary>
    /// Bounding sphere of the segment: its midpoint and half its length.
    /// </summary>
    Vector3 center;
    float radius;

    /// <summary>
    /// Polls every 0.25s until ready, then clears painted on each node (noReset is kept) and
    /// repaints at once if spawnOffscreen is set.
    /// </summary>
    public IEnumerator DelayedResetActor()
    {
        while (GameManager.Instance == null || !GameManager.Instance.OverlayAvails || nodes == null)
        {
            yield return new WaitForSeconds(0.25f);
        }
        for (int i = 0; i < nodes.Count; i++)
        {
            // Node is a struct, so the changed copy must be written back into the list.
            Node n = nodes[i];
            n.painted = false;
            nodes[i] = n;
        }
        if (spawnOffscreen)
        {
            PaintNodes();
        }
    }

    public override void ResetActor()
    {
        if (GameManager.Instance == null || !GameManager.Instance.OverlayAvails || nodes == null)
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.StartCoroutine(DelayedResetActor());
            }
            else
            {
                StartCoroutine(DelayedResetActor());
            }
        }
        else
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                Node n = nodes[i];
                n.painted = false;
                nodes[i] = n;
            }
            if (spawnOffscreen)
            {
                PaintNodes();
            }
        }
    }

    void Startup()
    {
        // Goldink spawners deactivate themselves when the game has no collectables.
        if (paintType == PaintType.Goldink && !GameManager.HasCollectables)
        {
            gameObject.SetActive(false);
            return;
        }

        if (to)
        {
            Vector3 diff = to.transform.position - transform.position;
            radius = diff.magnitude * 0.5f;
            center = transform.position + diff * 0.5f;

            // The step count is floored, e.g. length 10 with StepDist 3 gives rays at 0, 3 and 6;
            // the start point is included and the end is not reached.
            float count = (int)(diff.magnitude / GD.PaintSpawnerData.StepDist);

            nodes = new List<Node>();

            for (int i = 0; i < count; i++)
            {
                RaycastHit hit;
                // A node is added only where the ray hits within RaycastDist, so steps over gaps
                // produce none.
                if (Physics.Raycast(transform.position + (diff.normalized * i * GD.PaintSpawnerData.StepDist), transform.up, out hit, GD.PaintSpawnerData.RaycastDist, GameManager.LM_COLLISIONS))
                {
                    Node n = new Node()
                    {
                        position = hit.point,
                        noReset = false,
                        painted = false
                    };
                    nodes.Add(n);
                }
            }
            
            if (paintType == PaintType.Goldink)
            {
                spawnOffscreen = false;
            }

            if (spawnOffscreen)
            {
                PaintNodes();
            }
        }

        updateFlag = !updateFlag;
        update = updateFlag;
    }

    IEnumerator DelayedStartup()
    {
        while (GameManager.Instance == null || !GameManager.Instance.OverlayAvails)
        {
            yield return new WaitForSeconds(0.25f);
        }

        Startup();
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(DelayedStartup());

        if (paintType == PaintType.Goldink)
        {
            Checkpoint.Register(this);
        }
    }

    void Update()
    {
        if (GameManager.Instance == null || !GameManager.Instance.OverlayAvails || nodes == null)
        {
            return;
        }

        update = !update;
        if (update)
        {
            // A single whole-segment sphere test runs first; PaintNodes then tests each node
            // separately.
            if (GM.IsSphereOnScreen(center, radius))
            {
                PaintNodes();
            }
        }
    }

    void PaintNodes()
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            Node n = nodes[i];
            if (!n.done)
            {
                if (spawnOffscreen || GM.IsSphereOnScreen(n.position, 1f))
                {
                    if (paintType == PaintType.Goldink)
                    {
                        // When PaintSpot returns no assist, the node reuses this spawner's last
                        // assist so it still has one to check at checkpoints.
                        n.assistObject = GM.PaintSpot(n.position, PaintType.Goldink);
                        if (!n.assistObject)
                        {
                            n.assistObject = lastAssist;
                        }
                        else
                        {
                            lastAssist = n.assistObject;
                        }
                    }
                    else
                    {
                        GM.PaintSpot(n.position, paintType);
                    }

                    n.painted = true;
                    nodes[i] = n;
                }
            }
        }
    }

    struct Node
    {
        public Vector3 position;
        public DirtinkAssist assistObject;
        public bool painted;
        public bool noReset;

        /// <summary>
        /// A node counts as done once painted, or when a checkpoint froze it.
        /// </summary>
        public bool done
        {
            get { return noReset || painted; }
        }
    }

    private DirtinkAssist lastAssist = null;

    /// <summary>
    /// Painted nodes whose assist is missing or used become noReset, so later resets skip them;
    /// nodes whose assist is still unused stay resettable and are repainted.
    /// </summary>
    public void OnCheckpoint(Checkpoint checkpoint)
    {
        if (GameManager.Instance == null || !GameManager.Instance.OverlayAvails || nodes == null)
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.StartCoroutine(DelayedOnCheckpoint(checkpoint));
            }
            else
            {
                StartCoroutine(DelayedOnCheckpoint(checkpoint));
            }
        }
        else
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                Node n = nodes[i];
                if (n.painted)
                {
                    if (!n.assistObject || n.assistObject.used)
                    {
                        n.noReset = true;
                        nodes[i] = n;
                    }
                }
            }
        }
    }

    IEnumerator DelayedOnCheckpoint(Checkpoint cp)
    {
        while (GameManager.Instance == null || !GameManager.Instance.OverlayAvails || nodes == null)
        {
            yield return new WaitForSeconds(0.25f);
        }
        OnCheckpoint(cp);
    }

    /// <summary>
    /// Segment length divided by the assist's diameter, rounded, e.g. 10 / (2 × 0.5) = 10.
    /// </summary>
    public override int GetCollectableCount()
    {
        if (paintType == PaintType.Goldink)
            return Mathf.RoundToInt(Vector3.Distance(to.transform.position, transform.position) / (GD.GoldinkAssit.GetComponent<SphereCollider>().radius * 2));

        return 0;
    }

    public static DirtinkAssist AddDirtinkAssist(Vector3 position, Transform parent)
    {
        Transform _as = (Instantiate(GD.GoldinkAssit) as GameObject).transform;
        _as.position = position;
        _as.parent = parent;
        return _as.GetComponent<DirtinkAssist>();
    }
}
