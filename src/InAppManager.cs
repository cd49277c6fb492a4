using UnityEngine;

/// <summary>
/// Persistent singleton holding the no-ads purchase; nothing here buys it, AdManager copies a saved
/// purchase into hasBoughtNoAds.
/// </summary>
public class InAppManager : MonoBehaviour
{
    public static InAppManager instance = null;

    public bool hasBoughtNoAds;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
}
