/*
 * Handles the player's physics contacts. The first touch with Ground while idle records that tile,
 * switches the game to Play after 0.1 s and starts coin spawning. Leaving ground stores that
 * object for RestoreState; coin triggers add currency and hide the coin; Bomb contact destroys the
 * player object.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class PlayerCollision : MonoBehaviour
{

    public Player player;
    public Ground lastGround;

    public Vector3 lastGroundVector;
    public GameObject restoreObj;

    void Awake()
    {
        player = GetComponent<Player>();
        lastGroundVector = Vector3.zero;
    }



    public IEnumerator DelayBeforeChangeToPlay(float t)
    {
        yield return new WaitForSeconds(t);
        GameManager.instance.ChangeState(State.Play);
        yield return null;
    }



    void OnCollisionEnter(Collision other)
    {

        // Only while idle, so landings during play do not start Play again.
        if (other.collider.tag.Equals("Ground") && player.idle)
        {
            Ground gd = other.collider.GetComponent<Ground>();

            lastGround = gd;
            lastGroundVector = gd.transform.position;

            StartCoroutine(DelayBeforeChangeToPlay(0.1f));
            StartCoroutine(Grid.SharedInstance.SpawnCoins());

        }


        if (other.collider.tag.Equals("Bomb"))
        {


            Destroy(this.gameObject);


        }

    }

    void OnCollisionExit(Collision other)
    {
        if (other.collider.tag.Equals("Ground"))
        {
            // Each exit overwrites it, so it holds the last ground left, which
            // Player.GameOverAfter reads.
            restoreObj = other.collider.gameObject;
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Coin"))
        {

            PlayerDataManager.instance.IncreaseCurrencyByOne();
            other.gameObject.SetActive(false);
            SoundManager.instance.playDiamondEffect();

        }
    }

}
