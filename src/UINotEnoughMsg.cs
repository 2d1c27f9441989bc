/*
 * A message panel that registers itself as the singleton, starts hidden, and is only toggled and
 * queried for visibility.
 */
using UnityEngine;

public class UINotEnoughMsg : MonoBehaviour
{
    public static UINotEnoughMsg Instance;

    void Awake()
    {
        Instance = this;

        gameObject.SetActive(false);
    }

    public void Show(bool yes)
    {
        gameObject.SetActive(yes);
    }

    public bool IsActive { get { return gameObject.activeInHierarchy; } }
}
