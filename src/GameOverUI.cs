/*
 * Switches between two game-over views; GameManager calls ActivateScene with 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverUI : MonoBehaviour
{
    public GameObject scene1;
    public GameObject scene2;
    public GameObject btnNoThanks;
	
	/// <summary>
	/// Any value other than 0 or 1 leaves both views unchanged.
	/// </summary>
	public void ActivateScene (int scene) {
        if (scene == 0)
        {
            scene1.SetActive(true);
            scene2.SetActive(false);
        }
        else if (scene == 1)
        {
            scene2.SetActive(true);
            scene1.SetActive(false);
        }
	}
}
