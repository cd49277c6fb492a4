using UnityEngine;

/// <summary>
/// Singleton for the rubic merge and explosions; transform hides Component.transform, as its
/// callers need.
/// </summary>
public class Effects : MonoBehaviour
{
    public static Effects instance = null;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// false for the block that becomes or stays the rubic block; true for a block the merge takes
    /// in, which leaves the board back to its pool.
    /// </summary>
    public void transform(GameObject g, bool absorbed)
    {
        if (absorbed)
        {
            g.SetActive(false);
        }
    }

    /// <summary>
    /// A ground tile sinks as when the ball stays on it; an exploded block leaves the board a
    /// second later; anything else is untouched.
    /// </summary>
    public void Explode(GameObject g, float magnitude)
    {
        Ground ground = g.GetComponent<Ground>();
        if (ground != null)
        {
            ground.StartCoroutine(ground.DestroyAfter(0.2f, null));
        }
        Block block = g.GetComponent<Block>();
        if (block != null)
        {
            block.StartCoroutine(block.InActivateAfter(g, 1f));
        }
    }
}
