/*
 * A ground tile that reacts to the player standing on it and to blocks resting on it. Collision
 * callbacks set the flags and counters, and Update acts on them each frame. While the player stays
 * on the tile, its second material darkens, and after maxOccupationTime a coroutine marks the tile
 * destroyed so that FixedUpdate sinks it. When more than one block is counted, an upward raycast
 * merges the stacked blocks. Enabling and disabling the tile both restore defaults through
 * ResetVariables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ground : MonoBehaviour
{
    public bool isBridgeGround, isFrameGround;
    public bool blockOnground;
    public Rigidbody rb;
    public Color32 _color;
    private Color32 orgColor;
    /// <summary>
    /// With the defaults, the tile starts darkening after 0.85 seconds of occupation and is
    /// destroyed at 1.5 seconds.
    /// </summary>
    public float maxOccupationTime = 1.5f;
    public float OccupiedByPlayerFor; // occupation variables
    public bool isOccupiedByPlayer;
    public bool destroyed, fadingIn;
    public float destroyedFallVel;
    private MeshRenderer mr;
    private GameObject player = null;
    /// <summary>
    /// Block collisions add to this count and block exits subtract from it; Update overwrites it
    /// with a raycast hit count.
    /// </summary>
    public int nBlocksOnGround = 0;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        mr = GetComponent<MeshRenderer>();
	OccupiedByPlayerFor = 0;
	isOccupiedByPlayer = false;
	ResetVariables();
    }
    void OnEnable()
    {
        ResetVariables();
        // GameManager.instance is null-checked, so the sound plays only while a manager exists and
        // the state is Play.
        if(GameManager.instance != null && GameManager.instance.gameState.Equals(State.Play))
        {
            SoundManager.instance.playGroundEffect();
        }
    }

    void Start()
    {
        // Material index 1 is used throughout, so the renderer needs at least two materials.
        orgColor = mr.materials[1].GetColor("_Color");
	ResetVariables();
    }

    public void ResetVariables()
    {
	OccupiedByPlayerFor = 0;
	isOccupiedByPlayer = false;
	destroyed = false;
	blockOnground = false;
	isFrameGround = false;
	isBridgeGround = false;
	fadingIn = false;
        orgColor = Color.white;
        mr.materials[1].SetColor("_Color", Color.white);
        // Each reset draws a new fall rate, so tiles sink at slightly different speeds.
        destroyedFallVel = UnityEngine.Random.Range(0.009f,0.012f);
        player = null;
        nBlocksOnGround = 0;
    }

    void FixedUpdate()
    {
	if(blockOnground)
	{
	    // Zeroing the velocity every physics step holds the tile still under a block.
	    rb.velocity = Vector3.zero;
	}

	if(destroyed)
	{
	    Vector3 pos = transform.position; pos.y = -15f;
	    // This moves a fraction of the remaining distance each step, so the fall slows over time;
	    // from y=0 at 0.01, the first step reaches -0.15.
	    transform.position = Vector3.Lerp(transform.position,pos, destroyedFallVel);
	    blockOnground = false;
	}
    }

    void Update()
    {
        if(player != null)
        {
            // Only the horizontal distance counts, and the player is released beyond 0.8 units.
            Vector3 playerPos = player.transform.position; playerPos.y = 0;
            Vector3 groundPos = transform.position; groundPos.y = 0;
            float d = Vector3.Distance(playerPos, groundPos);
            if(d > 0.8f)
            {
                isOccupiedByPlayer = false;
                OccupiedByPlayerFor = 0f;
                player = null;
                mr.materials[1].SetColor("_Color", Color.white);
            }
        }

	if(isOccupiedByPlayer) 
	{
	    Color32 col = mr.materials[1].GetColor("_Color");
	    OccupiedByPlayerFor += Time.deltaTime;
        // DestroyAfter sets destroyed immediately, so this guard starts only one coroutine.
        if (OccupiedByPlayerFor >= maxOccupationTime && !destroyed)
        {
            StartCoroutine(DestroyAfter(0.2f, null));
        }
        else if (OccupiedByPlayerFor > 0.85f)
        {
            // Between 0.85 seconds and the limit, the colour moves about deltaTime of the way
            // toward black each frame.
            col = Color.Lerp(col, Color.black, Time.deltaTime);
        }
        mr.materials[1].SetColor("_Color", col);	
	}

	if(nBlocksOnGround > 1)
	{
	    RaycastHit[] hits;
        // The ray is one unit long and hits only layers 8 and 10.
        hits = Physics.RaycastAll(transform.position, Vector3.up, 1f,1<<8|1<<10);
	    if(hits.Length > 1)
	    {
		    // The first hit becomes the Rubic block and every later hit gets the child effect.
		    Block parentBlock = hits[0].collider.gameObject.GetComponent<Block>();
		    parentBlock.SetType(BlockType.Rubic);
		    Effects.instance.transform(parentBlock.gameObject,false);
		    for(int b = 1; b < hits.Length; b++)
		    {
				Block childBlock = hits[b].collider.gameObject.GetComponent<Block>();
				Effects.instance.transform(childBlock.gameObject,true);
		    }
			SoundManager.instance.playRubicEffect();
		    // After a merge, the count is reset to a single block.
		    nBlocksOnGround = 1;
	    }
	    else
	    {
		    nBlocksOnGround = hits.Length;
	    }
	}
    }

    public IEnumerator DestroyAfter(float t, Collider playerCol)
    {
        destroyed = true;
        yield return new WaitForSeconds(t);
        // The tile stays destroyed and keeps falling, but it is no longer treated as holding a
        // block.
        blockOnground = false;
        mr.materials[1].SetColor("_Color", Color.white);
        yield return null;
    }

    public void setBridge(bool isBridge)
    {
	isBridgeGround = isBridge;
    }

    public void setFrame(bool isFrame)
    {
	isFrameGround = isFrame;
    }

    void OnCollisionEnter(UnityEngine.Collision other)
    {
		if(other.collider.tag.Equals("Bomb"))
		{
		}
		else if (other.collider.tag.Equals("Block"))
		{
		    blockOnground = true;
		    nBlocksOnGround++;
		}
		else if(other.collider.tag.Equals("Player"))
		{
	    	isOccupiedByPlayer = true;
	    	OccupiedByPlayerFor = 0;
            player = other.collider.gameObject;
		}
    }

    public IEnumerator DestroyAfter(float t)
    {
        yield return new WaitForSeconds(t);
        yield return new WaitForSeconds(0.5f);
        // The wait totals t plus 0.5 seconds, then the tile resets and deactivates, which also
        // runs OnDisable.
        ResetVariables();
        destroyed = false;
        gameObject.SetActive(false);
        yield return null;
    }
    void OnCollisionExit(UnityEngine.Collision other)
    {
		if (other.collider.tag.Equals("Player"))
		{
		}
		else if (other.collider.tag.Equals("Block"))
		{
	    	nBlocksOnGround--;
	    	// The block flag stays set while any counted block remains.
	    	blockOnground = nBlocksOnGround > 0;
		}
    }
    void OnDisable()
    {
        iTween o = gameObject.GetComponent<iTween>();
        if(o != null)
        {
            Destroy(o);
        }
        OccupiedByPlayerFor = 0f;
        destroyed = false;
        blockOnground = false;
        // The disabled tile is parked below the play area at y=-10.
        Vector3 pos = transform.position; pos.y = -10;
        transform.position = pos;
        isOccupiedByPlayer = false;
        // This cancels any pending DestroyAfter, so it cannot act on a later activation.
        StopAllCoroutines();
        GetComponent<MeshRenderer>().materials[1].SetColor("_Color", Color.white);
        ResetVariables();
    }

    public void SetColor(Color32 c)
    {
	_color = c;
    }

    public Color32 GetColor()
    {
	return _color;
    }
}
