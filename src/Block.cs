/*
 * Drives one pooled falling block through its life. It drops in, lands on ground, counts down on
 * its digit labels and explodes, unless it is pushed off the ground first and turns into a ground
 * tile. OnEnable marks the block airborne and finds the current player. OnCollisionEnter with
 * ground ends the fall, moves the block to layer 8 and starts the Explode coroutine. While landed,
 * Update lets the player push the block one unit, checks for a line of blocks ahead that becomes a
 * Rubic block, and converts the block to ground once no ground lies under it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Block : MonoBehaviour
{
    public BlockType type;
    private Vector3 pushPos = Vector3.zero;
    private Vector3 currVel = Vector3.zero;
    public Texture rubicTexture;
    public TextMeshPro[] digits;
    private Rigidbody rb;
    private MeshRenderer mr;
    public float explodeMagnitude;
    /// <summary>
    /// Seconds counted so far by Explode; setting it at or above maxTime from outside ends the
    /// countdown on its next pass.
    /// </summary>
    public float elapsedExplode;
    private bool doNotExplode;
    private bool hasActivatedExplosion;
    public bool pushedByPlayer;
    public bool inAir;
    private Collider ignoredCollision;
    public Player player;
    public bool undoIgnoreCollision;
    private Dir pushDirection;
    /// <summary>
    /// Countdown length in seconds, also the first number shown on the digits.
    /// </summary>
    public float maxTime = 8;
    public GameObject lastWalkedGround;
    private bool attemptEnablePlayerCollision = false;
    private bool blockAhead;
    public bool hasExploded;
    public bool moveWithBlock;
    public Vector3 moveWithBlockDirection;
    private ArrayList ignoredColls;
    public bool onTopOfBlock;
    public bool emergencyPush;
    public bool isTransparent = false;
    public float alpha = 0.0f;
    public Color32 dangerColor;
    /// <summary>
    /// Turns true once the upward cast in Update finds no player standing on the block; until then
    /// pushes are ignored.
    /// </summary>
    public bool playerCanPushIt;
    public bool transformToRubic;
    /// <summary>
    /// Target of the current push; Vector3.one * -500 means no push is under way.
    /// </summary>
    public Vector3 _nextPos;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        mr = GetComponent<MeshRenderer>();
        ignoredColls = new ArrayList();
        emergencyPush = false;
        ResetVariables();
    }

    /// <summary>
    /// Returns every flag to its unpushed default and puts the block on layer 10. Awake, OnEnable
    /// and OnDisable all call it, so a block taken again from the pool starts with these defaults.
    /// </summary>
    public void ResetVariables()
    {
        undoIgnoreCollision = false;
        pushPos = Vector3.zero;
        currVel = Vector3.zero;
        lastWalkedGround = null;
        attemptEnablePlayerCollision = false;
        blockAhead = false;
        hasExploded = false;
        inAir = false;
        ignoredCollision = null;
        doNotExplode = false;
        hasActivatedExplosion = false;
        pushedByPlayer = false;
        elapsedExplode = 0;
        onTopOfBlock = false;
        emergencyPush = false;
        explodeMagnitude = 1f;
        playerCanPushIt = false;
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;
        transformToRubic = false;
        // Layer 10 marks a block that has not landed; the push check in Update returns early while
        // the block is on it, and landing moves it to layer 8.
        gameObject.layer = 10;

        isTransparent = false;
        alpha = 0.0f;
        mr.material.SetFloat("_MainTexPower",0f);
        mr.material.SetFloat("_Alpha",alpha);
        // Turns off collisions between layer 10 and layer 9, the layer the push check casts for.
        Physics.IgnoreLayerCollision(10,9,true);
        _nextPos = Vector3.one * -500;
    }

    private void Update()
    {
        // See-through while the camera's view of the player is blocked by this block.
        alpha = isTransparent ? 1f : 0f;
        mr.material.SetFloat("_Alpha", alpha);

        // Runs until the flag turns true. A hit counts as the player above only if it is tagged
        // Player and under 0.8 away, and the flag stays false when the cast hits nothing at all.
        if (!inAir && !playerCanPushIt)
        {
            RaycastHit[] hits;
            //0.8f = 1.6f/2 = blockScale (1.6f) / blockHeight;
            hits = Physics.BoxCastAll(transform.position, Vector3.one * 0.4f, Vector3.up,Quaternion.identity, 0.8f);
            if (hits.Length > 0)
            {
                bool isPlayerAbove = false;
                foreach (RaycastHit hit in hits)
                    if (hit.collider.tag.Equals("Player") && hit.distance < .8f)
                    {
                        isPlayerAbove = true;
                        break;
                    }

                if (!isPlayerAbove)
                {
                    this.playerCanPushIt = true;
                }
            }
        }

        //check to push object
        if (!inAir && !pushedByPlayer && _nextPos.Equals( Vector3.one *-500f))
        {
            RaycastHit hit;
            Vector3 dir = player.lastDir;
            // Looks 0.4 units behind the block, against the player's last move direction, for
            // something on layer 9.
            if (Physics.Raycast(transform.position, dir * -1, out hit, 0.4f, 1 << 9))
            {
                // Returning here also skips the arrival and ground checks below for this frame.
                if (this.gameObject.layer == 10) return;

                float dist = Vector3.Distance(transform.position, hit.point);
                if (Mathf.Abs(dist) < (0.75f) && this.playerCanPushIt)
                {
                    ignoredCollision = player.playerCollider;
                    pushedByPlayer = true;
                    pushDirection = player.currDir.getDirection();
                    // The target is one unit along the player's direction at height 1; for a block
                    // at (3, 1, 2) pushed along +x it is (4, 1, 2).
                    _nextPos = transform.position + dir;
                    _nextPos.y = 1;

                    RaycastHit blockHit;
                    int blockLayer = 1<<8;
                    // Both outcomes of this cast lead to the same step: the block moves unless
                    // detectChainPattern finds a line of blocks ahead and turns it into a Rubic
                    // block.
                    if (Physics.Raycast(transform.position, _nextPos, out blockHit, 1.2f, blockLayer))
                    {
                        if (!detectChainPattern(player, this))
                        {
                            rb.MovePosition(_nextPos);
                        }
                    }
                    else
                    {
                        if (!detectChainPattern(player, this))
                        {
                            rb.MovePosition(_nextPos);
                        }
                    }
                }
            }
        }

        if (!_nextPos.Equals(Vector3.one*-500))
        {
            float dist = Vector3.Distance(transform.position, _nextPos);
            // Within 0.15 units the push counts as finished: the sentinel is restored, motion is
            // cleared and isKinematic is toggled on and back off.
            if (dist < .15f)
            {
                _nextPos = Vector3.one * -500;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.isKinematic = true;
                rb.isKinematic = false;

            }
        }

        if (!hasExploded && !inAir)
        {
            identifyLastWalkedGround();
            // A zero prediction means no ground tile has been recorded yet, so the ground check
            // waits for a later frame.
            if (Grid.SharedInstance.roundVector(PredictNextPosition()).Equals(Vector3.zero))
            {
                return;
            }

            bool grounddetected = false;
            RaycastHit[] hits;
            // Casts 2 units down on layer 11. When no Ground-tagged collider is found, the block
            // is off the grid and is turned into ground after 0.05 seconds.
            hits = Physics.RaycastAll(transform.position, Vector3.down, 2f, 1 << 11);
            if (hits.Length > 0)
                foreach (RaycastHit hit in hits)
                    if (hit.collider.tag.Equals("Ground"))
                    {
                        grounddetected = true;
                        break;
                    }

            if (!grounddetected && !hasExploded)
            {
                StartCoroutine(transformToGroundAfter(.05f));
            }
        }
    }

    /// <summary>
    /// A block that lands on another block starts its countdown once. When the thing below it is no
    /// longer a block, it is lifted by one unit. Any push flag set in Update is cleared here, so
    /// pushedByPlayer lasts at most until the next physics step.
    /// </summary>
    private void FixedUpdate()
    {
        if (player == null)
            return;

        if (!inAir)
        {

        }
        else if (onTopOfBlock)
        {
            if (!hasActivatedExplosion)
            {
                ActivateExplosion(maxTime);
                hasActivatedExplosion = true;
            }

            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 1) && !hit.collider.tag.Equals("Block"))
            {
                onTopOfBlock = false;
                rb.isKinematic = false;
                transform.position -= Vector3.down;
            }
        }

        //push with no friction
        //stop block when player pushes another one and this block goes with it too
        if (pushedByPlayer)
        {
            pushedByPlayer = false;
            currVel = Vector3.zero;
            rb.velocity = Vector3.zero;
            rb.isKinematic = true;
        }
    }

    public IEnumerator transformToGroundAfter(float t)
    {
        yield return new WaitForSeconds(t);
        // Converts only a block that has not exploded and whose countdown has not run out. It
        // places a ground tile at the block's rounded x and z with y = 0. A Rubic block also fills
        // empty cells near the player and raises the multiplier, then the score rises and the
        // block is deactivated.
        if (!hasExploded && elapsedExplode<maxTime)//should be with no collision, if it has, dont transform to ground.
        {
            Vector3 gridPos = new Vector3(transform.position.x, 0, transform.position.z);
            gridPos = Grid.SharedInstance.roundVector(gridPos);
            if (type.Equals(BlockType.Rubic))
            {
                Grid.SharedInstance.spawnGroundBlock(gridPos);
                Rubic_Spawn_Blocks(gridPos);
                GameManager.instance.increaseMultiplier();
            }
            else
            {
            Grid.SharedInstance.spawnGroundBlock(gridPos);
            }

            GameManager.instance.IncreaseScore();
            gameObject.SetActive(false);
        }

        yield return null;
    }

    /// <summary>
    /// The first Ground-tagged tile found within 2 units below is stored and ends the search. When
    /// a later frame finds a tile with a different name, the block has moved onto it, and an
    /// unpushed block then has its velocity cleared. Hits named like the stored tile are skipped.
    /// </summary>
    private void identifyLastWalkedGround()
    {
        bool grounddetected = false;
        RaycastHit[] hits;
        hits = Physics.RaycastAll(transform.position, Vector3.down, 2f);
        if (hits.Length > 0)
            foreach (RaycastHit hit in hits)
                if (hit.collider.tag.Equals("Ground"))
                {
                    if (lastWalkedGround == null)
                    {
                        lastWalkedGround = hit.collider.gameObject;
                        break;
                    }
                    if (!hit.collider.name.Equals(lastWalkedGround.name))
                    {
                        lastWalkedGround = hit.collider.gameObject;
                        grounddetected = true;
                        break;
                    }
                }

        if (!pushedByPlayer && grounddetected)
        {
            rb.velocity = Vector3.zero;
            rb.isKinematic = true;
            rb.isKinematic = false;
        }
    }

    /// <summary>
    /// Uses lastWalkedGround.
    /// </summary>
    /// <returns></returns>
    public Vector3 PredictNextPosition()
    {
        // Steps one unit horizontally away from the centre of the recorded tile. A block at (2.3,
        // 1, 0) over a tile at (2, 0, 0) gets direction (1, 0, 0) and a result of (3.3, 1, 0).
        // Without a recorded tile it retries identifyLastWalkedGround and returns zero for this
        // call.
        if (lastWalkedGround != null)
        {
            Vector3 lwg = transform.position;
            lwg.y = lastWalkedGround.transform.position.y;

            Vector3 blockNextPosition =
                (-1) * (lastWalkedGround.transform.position - lwg).normalized;
            blockNextPosition.y = 0;
            return transform.position + blockNextPosition;
        }
        else
        {
            //try again.
            identifyLastWalkedGround();
        }

        return Vector3.zero;
    }

    private void OnDisable()
    {
        ResetVariables();
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;
        lastWalkedGround = null;
        explodeMagnitude = 1f;
    }

    private void OnEnable()
    {
        ResetVariables();
        // A freshly enabled block is treated as falling until OnCollisionEnter meets ground.
        inAir = true;
        hasExploded = false;
        hasActivatedExplosion = false;
        if (GameManager.instance != null)
            try
            {
                var playerGO = GameManager.instance.GetCurrentPlayer();
                if (playerGO != null)
                {
                    player = playerGO.GetComponent<Player>();
                    ignoredCollision = player.playerCollider;
                }
            }
            catch (System.Exception)
            {
                throw;
            }

        explodeMagnitude = 1f;
        pushedByPlayer = false;
        currVel = Vector3.zero;
        pushPos = Vector3.zero;
        doNotExplode = false;
        attemptEnablePlayerCollision = false;

        undoIgnoreCollision = false;
        blockAhead = false;
        elapsedExplode = 0;
        // Shows the full count, maxTime, before landing.
        changeDigit((int) elapsedExplode);
        onTopOfBlock = false;
    }

    /// <summary>
    /// Restarts the countdown from zero with the default magnitude; both callers set
    /// hasActivatedExplosion again right after this call.
    /// </summary>
    public void ActivateExplosion(float t)
    {
        hasExploded = false;
        doNotExplode = false;
        elapsedExplode = 0;
        hasActivatedExplosion = false;
        explodeMagnitude = 1f;
        StartCoroutine(Explode(t));
    }

    private IEnumerator Explode(float t)
    {
        elapsedExplode = 0;
        changeDigit((int) elapsedExplode);
        // Time advances only while the game state is Play, so pausing freezes the countdown; one
        // frame is waited per pass either way.
        while (elapsedExplode < t)
        {
            if (!GameManager.instance.GetState().Equals(State.Play))
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                elapsedExplode += Time.smoothDeltaTime;
                changeDigit((int) elapsedExplode);
                yield return new WaitForEndOfFrame();
            }

        }

        rb.velocity = Vector3.zero;
        rb.angularDrag = 0;
        rb.isKinematic = true;

        foreach (TextMeshPro digit in digits)
        {
            digit.text = string.Empty;
        }

        Effects.instance.Explode(gameObject,explodeMagnitude);

        //SFX
        float maxDist = 4;
        float maxVolume = 1;
        // Volume is full within 4 units of the player and falls off linearly beyond that, never
        // below 0.5: at 5 units it is 0.75, and from 6 units on it is 0.5.
        float dist = Vector3.Distance(this.transform.position,player.transform.position);
        if (dist < maxDist)
        {
            SoundManager.instance.playExplosionEffect(maxVolume);
        }
        else
        {
            float volume = (1- (dist - maxDist) / maxDist) * maxVolume;
            volume = volume < 0.5f ? 0.5f : volume;
            SoundManager.instance.playExplosionEffect(volume);
        }

        explodeAdjacentObjects(this.transform.position);

        yield return null;
    }

    public void explodeAdjacentObjects(Vector3 start)
    {
        // Marks this block exploded, then sweeps a 2 by 2 by 2 box one unit down through layers 8
        // to 11. Every other block hit gets elapsedExplode = 100, which ends its countdown on its
        // next pass so it explodes in turn. Other hits get the explosion effect, and hits sharing
        // this block's name are skipped.
        hasExploded = true;
        int layer = 1 << 8;
        layer += 1 << 9;
        layer += 1 << 10;
        layer += 1 << 11;
        RaycastHit[] hits;
        hits = Physics.BoxCastAll(start, Vector3.one, Vector3.down, Quaternion.identity,1, layer);
        bool disableDetection = true;
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.name.Equals(this.gameObject.name))
            {
                continue;
            }

            GameObject g = hit.collider.gameObject;
            if (g.transform.tag.Equals("Block"))
            {
                var block = g.GetComponent<Block>();
                block.hasExploded = true;
                block.elapsedExplode = 100;
            }
            else
            {
                Effects.instance.Explode(g, explodeMagnitude);
            }
        }


        // Dropping the block to y = -100 takes it out of later casts; the flag is always true
        // here.
        if (disableDetection)
        {
            var pos = this.transform.position;
            pos.y = -100;
            this.transform.position = pos;
        }
    }


    public IEnumerator InActivateAfter(GameObject g, float t)
    {
        yield return new WaitForSeconds(t);
        g.SetActive(false);
        yield return null;
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.collider.tag.Equals("Player"))
        {
            if (inAir)
                rb.velocity = Vector3.zero;
        }
        else if (other.collider.tag.Equals("Ground"))
        {
            // The first ground contact starts the countdown, puts the block on layer 8 and stops
            // layer 8 objects from colliding with each other.
            if (!hasActivatedExplosion)
            {
                ActivateExplosion(maxTime);

                hasActivatedExplosion = true;
                gameObject.layer = 8;
                Physics.IgnoreLayerCollision(8, 8, true);
                Physics.IgnoreLayerCollision(10,9,true);
            }

            // Ends the fall: rotation is frozen and motion is cleared. Clearing inAir lets Update
            // run its push and ground checks.
            if (inAir)
            {
                attemptEnablePlayerCollision = true;
                inAir = false;
                gameObject.layer = 8;
                rb.constraints = RigidbodyConstraints.FreezeRotation;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.isKinematic = true;
                rb.isKinematic = false;
            }

            undoIgnoreCollision = true;
        }
        else if (other.collider.tag.Equals("Block"))
        {
            //other was placed first on the ground
            Vector3 blockPosition = transform.position;
            // Only the vertical part of the direction from the other block to this one is kept.
            // Below -0.3, or when the other block sits above y = 1, the other block is marked as
            // resting on top.
            Vector3 fromOtherBlock =
                (-1) * (other.collider.transform.position - blockPosition).normalized;
            fromOtherBlock.x = fromOtherBlock.z = 0;

            if (fromOtherBlock.y < -0.3f || other.transform.position.y > 1f)
            {
                other.collider.GetComponent<Block>().onTopOfBlock = true;
            }

            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.isKinematic = true;
        }
    }

    public void moveBlock(Vector3 dir, float speed)
    {
        currVel = dir * speed;
        rb.velocity = currVel;
    }

    public void invokeDisablePushedByPlayed()
    {
        pushedByPlayer = false;
    }

    /// <summary>
    /// Labels show maxTime minus the whole seconds passed, so with maxTime 8 and 2.6 seconds
    /// elapsed they read 6. Counts above 9 get the smaller 7.5 font.
    /// </summary>
    public void changeDigit(int t)
    {
        foreach (TextMeshPro digit in digits)
        {
            digit.text = (maxTime - t).ToString();
            digit.fontSize = (maxTime - t) > 9 ? 7.5f : 10;
        }
    }

    public void SetType(BlockType _type)
    {
        // Rubic blocks set the shader's _MainTexPower to 1, all others to 0.
        type = _type;
        if (type.Equals(BlockType.Rubic))
        {
            mr.material.SetFloat("_MainTexPower", 1f);
        }
        else
        {
            mr.material.SetFloat("_MainTexPower", 0f);
        }
    }

    /// <summary>
    /// Keeps objects whose horizontal distance from the player, ignoring height, is under maxDist.
    /// </summary>
    public ArrayList FilterBlocksByDistanceToPlayer(ArrayList blocks, float maxDist)
    {
        ArrayList list = new ArrayList();

        foreach (GameObject go in blocks)
        {
            Vector3 flatPos = go.transform.position;
            flatPos.y = player.transform.position.y;
            float dist = Mathf.Abs(Vector3.Distance(player.transform.position, flatPos));
            if (dist < maxDist)
            {
                list.Add(go);
            }
        }

        return list;
    }

    public void Rubic_Spawn_Blocks(Vector3 start)
    {
        //find blocks in scene, active.
        ArrayList actives = ObjectPooler.SharedInstance.GetAllActiveGrounds();

        ArrayList valids = FilterBlocksByDistanceToPlayer(actives, 2f);

        foreach (GameObject go in valids)
        {
            Vector3 currPos = go.transform.position;
            Vector3[] gridPositions = new Vector3[]
            {
                new Vector3(currPos.x + 1, currPos.y, currPos.z - 1),
                new Vector3(currPos.x + 1, currPos.y, currPos.z),
                new Vector3(currPos.x + 1, currPos.y, currPos.z + 1),
                new Vector3(currPos.x, currPos.y, currPos.z - 1),
                new Vector3(currPos.x, currPos.y, currPos.z + 1),
                new Vector3(currPos.x - 1, currPos.y, currPos.z - 1),
                new Vector3(currPos.x - 1, currPos.y, currPos.z),
                new Vector3(currPos.x - 1, currPos.y, currPos.z + 1)
            };

            foreach (Vector3 gp in gridPositions)
            {
                Vector3 origin = gp;
                origin.y = 10;
                bool found = false;
                RaycastHit[] hits;
                hits = Physics.RaycastAll(origin, Vector3.down, 15f, 1 << 11);
                if (hits.Length > 0)
                {
                    found = true;
                }

                if (!found)
                {
                    origin.y = -10;
                    origin.x = (int) origin.x;
                    origin.z = (int) origin.z;
                    GameObject ground = ObjectPooler.SharedInstance.getGround();
                    if (ground != null)
                    {
                        ground.SetActive(true);
                        ground.transform.position = origin;
                        StartCoroutine(Grid.SharedInstance.GroundFadeIn(ground));
                    }
                }
            }
        }
    }

    public void setTime(int time)
    {
        maxTime = time;
    }

    public bool detectChainPattern(Player pl, Block other)
    {
        // Casts 1.5 units along the player's facing on layer 8 and keeps hits with distinct names.
        // With two or more hits, it follows each found block forward with the same cast to gather
        // the whole line. The first gathered block becomes Rubic with its countdown reset, and
        // returning true makes Update skip the push. With fewer than two blocks ahead it returns
        // false and changes nothing.
        Vector3 vd = pl.currDir.getVectorDirection();

        //find blocks in front of player
        RaycastHit[] hits;
        hits = Physics.RaycastAll(pl.transform.position, vd, 1.5f, 1 << 8);

        ArrayList hitBlocks = new ArrayList();
        ArrayList toRubic = new ArrayList();

        HashSet<string> set = new HashSet<string>();
        foreach (RaycastHit hit in hits)
        {

            if (!set.Contains(hit.collider.name))
            {
                hitBlocks.Add(hit.collider.gameObject);
                set.Add(hit.collider.name);
            }
        }

        //if theres more than one
        //then for each object
        //that object will be the first block in the chain
        if (hitBlocks.Count > 1)
        {
            // The list grows while it is looped over; each item is removed after its turn and the
            // index steps back, so every block found goes into toRubic.
            for (int i = 0; i < hitBlocks.Count; i++)
            {
                GameObject current = hitBlocks[i] as GameObject;

                RaycastHit[] nexthits;
                nexthits = Physics.RaycastAll(current.transform.position, vd, 1.5f, 1 << 8);

                if (nexthits.Length > 0)
                {
                    foreach (RaycastHit hit in nexthits)
                    {

                        if (!set.Contains(hit.collider.name))
                        {
                            hitBlocks.Add(hit.collider.gameObject);
                            set.Add(hit.collider.name);
                        }
                    }
                }

                hitBlocks.Remove(current);
                i--;
                toRubic.Add(current);

            }
        }

        if (toRubic.Count > 0)
        {
            for (int i = 0; i < toRubic.Count; i++)
            {

                GameObject g = toRubic[i] as GameObject;
                if (i == 0)
                {
                    Effects.instance.transform(g,false);
                }
                else
                {
                    Effects.instance.transform(g,true);
                }
            }
            
            GameObject toChangeType = toRubic[0] as GameObject;
            Block bl = toChangeType.GetComponent<Block>();
            if (bl != null)
            {
                bl.SetType(BlockType.Rubic);
                bl.elapsedExplode = 0;
                SoundManager.instance.playRubicEffect();
            }
            //do change
            return true;
        }

        return false;
}


}
