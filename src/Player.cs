/*
 * Moves the player on a grid: taps rotate a pending heading, and a coroutine snaps the player onto
 * the grid line, pauses, then commits that heading as the movement direction that FixedUpdate
 * turns into velocity during Play. FixedUpdate also raycasts down onto layer 11 each physics step;
 * losing that support, or dropping below y = -1.5, starts GameOverAfter, which sinks the player
 * and after a delay either recovers or stores a RestoreState and moves the game to GameOver. Every
 * Play frame also scans ahead for a line of blocks and converts it through Effects. Reset and Play
 * are the entry points that prepare and release a round.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// Plain snapshot written once by Player.GameOverAfter; _ground is the last ground object the
/// player left, and the three flags are derived from current speed and tuning values.
/// </summary>
public class RestoreState
{
    public GameObject _ground;
    public Vector3 heading;
    public float score;
    public bool boostSpeed;
    public bool boostTimer;
    public bool boostRubic;

    public RestoreState(GameObject lastGround, Vector3 _Heading, float _Score, bool speed, bool timer, bool rubic)
    {
        _ground = lastGround;
        heading = _Heading;
        score = _Score;
        boostSpeed = speed;
        boostTimer = timer;
        boostRubic = rubic;
    }
}


public class Player : MonoBehaviour
{

    public float startHeight = 15f;

    public string skinName;

    PlayerCollision pc;

    public Vector3 startPos;
    public Vector3 startPlayRotation;
    public Dir startDir;

    public float movementSpeed = 10f;

    public Rigidbody rb;
    public bool movesWithinGrid = true;
    /// <summary>
    /// currDir holds the pending heading changed by taps, while lastDir is the direction actually
    /// moved along; they differ while the switch coroutine runs.
    /// </summary>
    public Direction currDir;
    public Vector3 nPosition = new Vector3();
    bool hasReachedNextPosition;
    bool hasSwitchedDirection;
    /// <summary>
    /// True while UpdateWaitForSeconds runs; taps in that time rotate currDir but start no second
    /// coroutine.
    /// </summary>
    public bool undergoingSwitchRoutine;

    /// <summary>
    /// Counts the pause inside the switch coroutine; each tap sets it back to 0, so repeated taps
    /// lengthen the pause.
    /// </summary>
    float keepSwitcherTimer;

    public Vector3 lastDir;
    /// <summary>
    /// While true FixedUpdate applies no velocity; PlayerCollision also uses it to detect the first
    /// landing on ground.
    /// </summary>
    public bool idle = true;
    /// <summary>
    /// Set while the switch coroutine owns the rigidbody, so FixedUpdate does not overwrite its
    /// velocity.
    /// </summary>
    bool updateWait;
    public RectTransform arrow;

    public Collider playerCollider;

    bool attemptBlocksAhead;
    bool hasSwitchedDirectionDuringBlocksAhead;
    /// <summary>
    /// When true taps are ignored completely; within this class only Reset clears it.
    /// </summary>
    public bool doRestrictMovementChangeWhileCollidingWithBlock;

    Vector3 startPosition = Vector3.zero;

    bool gameOver = false;


    private void Awake()
    {
        gameOver = false;
    }

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        pc = GetComponent<PlayerCollision>();
        currDir = new Direction(startDir);
        transform.position = startPos;
        // nPosition is one unit ahead along the start direction.
        nPosition = transform.position + currDir.getVectorDirection();
        lastDir = currDir.getVectorDirection();
        hasReachedNextPosition = true;
        hasSwitchedDirection = false;
        doReset = false;

        // These calls change the global collision matrix between layer 9 and layers 8 and 10 for
        // every object, not just this one; Reset repeats them.
        Physics.IgnoreLayerCollision(9, 8);
        Physics.IgnoreLayerCollision(9, 10);

    }


    void Update()
    {

        // don't allow movement during rest
        if (!GameManager.instance.GetState().Equals(State.Play))
            return;

        // handle tap input

        if (Input.GetMouseButtonDown(0) && !doRestrictMovementChangeWhileCollidingWithBlock)
        {
            // The model turns at once, but the movement direction changes only when the coroutine
            // commits currDir into lastDir.
            currDir.rotateDirection();

            Vector3 heading = currDir.getPlayerHeading();

            // render player new direction
            transform.localEulerAngles = heading;

            // set switchn flag iff no ongoing switch routine
            hasSwitchedDirection = !undergoingSwitchRoutine ? true : hasSwitchedDirection;
            // Resetting here also restarts the 0.35 s pause of a routine already running.
            keepSwitcherTimer = 0;

        }


        // switch direction routine
        if (hasSwitchedDirection)
        {
            // Cleared in the same frame so one tap starts exactly one coroutine.
            hasSwitchedDirection = false;
            hasReachedNextPosition = false;
            StartCoroutine(UpdateWaitForSeconds());

        }


        // Scans along lastDir, the direction actually moved, not the pending heading.
        _CheckForMultipleBlocksAhead(lastDir);

    }


    void FixedUpdate()
    {
        if (GameManager.instance.GetState().Equals(State.Play) && !gameOver)
        {
            RaycastHit hit;
            // && binds tighter than ||, so this reads (no layer-11 hit within 1.5 below AND not
            // yet preGameOver) OR y < -1.5.
            if (!Physics.Raycast(transform.position, Vector3.down, out hit, 1.5f, 1 << 11) && !preGameOver || transform.position.y < -1.5f)
            {
                StartCoroutine(GameOverAfter(0.85f));
            }


            if (preGameOver)
            {
                // Sinks the player 0.2 units per physics step for as long as preGameOver holds.
                rb.MovePosition(transform.position + Vector3.down * 0.2f);
            }
        }

        if (gameOver || updateWait || idle || !GameManager.instance.GetState().Equals(State.Play))
            return;


        // Velocity is assigned directly every step: lastDir (1,0,0) at speed 10 gives (10,0,0).
        rb.velocity = lastDir * movementSpeed;

    }

    /// <summary>
    /// Runs in three phases: steer onto the grid line, hold still, then commit the new heading and
    /// release physics.
    /// </summary>
    IEnumerator UpdateWaitForSeconds()
    {
        updateWait = true;
        undergoingSwitchRoutine = true;
        hasSwitchedDirectionDuringBlocksAhead = true;


        // AlignPosition

        Vector3 alignPos = transform.position;
        // maintain height in play
        float y = transform.position.y;

        // The case is chosen by the current movement direction, and its axis vector is handed to
        // Grid.roundVectorPerAxis to get the aligned target.
        switch (currDir.getDirection(lastDir))
        {
            case Dir.Up:
                alignPos = Grid.SharedInstance.roundVectorPerAxis(alignPos, new Vector3(1f, 0, 0));

                break;

            case Dir.Right:
                alignPos = Grid.SharedInstance.roundVectorPerAxis(alignPos, new Vector3(0, 0, -1f));

                break;
            case Dir.Left:
                alignPos = Grid.SharedInstance.roundVectorPerAxis(alignPos, new Vector3(0, 0, 1f));

                break;

            case Dir.Down:
                alignPos = Grid.SharedInstance.roundVectorPerAxis(alignPos, new Vector3(-1f, 0, 0));

                break;

        }

        // The original height is restored so alignment never moves the player vertically.
        alignPos.y = y;


        int counter = 0;
        // Steers toward the target until within 0.12 units; counter stops it after 36 frames so a
        // blocked player cannot stall the routine.
        while (Mathf.Abs(Vector3.Distance(transform.position, alignPos)) > 0.12f)
        {
            if (counter > 35)
            {
                break;
            }
            Vector3 direction = (alignPos - transform.position).normalized;
            rb.velocity = direction * movementSpeed;
            counter++;

            yield return null;
        }

        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        // Going kinematic freezes physics during the pause.
        rb.isKinematic = true;
        keepSwitcherTimer = 0;
        float maxTime = 0.35f;
        // The 0.35 s pause adds up frame deltas and ends early on game over.
        while (keepSwitcherTimer < maxTime && !gameOver)
        {
            keepSwitcherTimer += Time.deltaTime;
            yield return null;
        }


        // update direction to be newest

        updateWait = false;
        // Committing only here folds every tap made during the routine into a single final
        // heading.
        lastDir = currDir.getVectorDirection();
        nPosition = transform.position + lastDir;

        rb.isKinematic = false;

        // Cleared last, so the next tap can start a new routine only after physics is restored.
        undergoingSwitchRoutine = false;


        yield return null;

    }


    public Vector3 nextPosition(Vector3 dir)
    {
        return transform.position + dir;
    }

    public ParticleSystem psSpeed;

    public void activateSpeedParticleBoost()
    {
        if (psSpeed != null)
            psSpeed.Play();
    }

    void OnEnable()
    {

        if (!startPosition.Equals(Vector3.zero))
        {


            transform.position = startPosition;
        }
        transform.position = startPos;

        // Each enable returns to startPos and idle, with Y frozen, so nothing moves until Play.
        idle = true;

        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY;

    }


    public void GameOver()
    {
        // Physics.gravity is global and affects every rigidbody in the scene.
        Physics.gravity = new Vector3(0.0f, -27f, 0.0f);
        gameObject.SetActive(false);
    }

    public void Play()
    {
        gameObject.SetActive(true); idle = false;

        rb.velocity = Vector3.zero;
        // Assigning replaces the whole mask, dropping the Y freeze set in OnEnable and Reset.
        rb.constraints = RigidbodyConstraints.FreezeRotation;

        currDir.direction = startDir;
        Vector3 heading = currDir.getPlayerHeading();
        transform.localEulerAngles = heading;

    }
    public IEnumerator inactivateAfterSeconds(float t)
    {
        yield return new WaitForSeconds(t);
        this.gameObject.SetActive(false);
        // The state changes only if the game is not already in GameOver, so a second call does not
        // enter it twice.
        if (!GameManager.instance.GetState().Equals(State.GameOver))
        {
            GameManager.instance.ChangeState(State.GameOver);
        }
        yield return null;
    }


    public void MakePlayerFallTowardsGrid()
    {
        Vector3 heading = currDir.getPlayerHeading();
        transform.localEulerAngles = heading;
        // X, Z and rotation are frozen and the body is non-kinematic, so gravity pulls it straight
        // down.
        rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ |
                                    RigidbodyConstraints.FreezePositionX;
        rb.isKinematic = false;
    }

    public bool doReset;
    /// <summary>
    /// Restores every movement flag and leaves the body kinematic with all position axes frozen
    /// until Play or MakePlayerFallTowardsGrid change that.
    /// </summary>
    public void Reset()
    {
        transform.position = startPos;

        Physics.IgnoreLayerCollision(9, 10);
        Physics.IgnoreLayerCollision(9, 8);

        idle = true;
        gameOver = false;
        undergoingSwitchRoutine = false;
        movesWithinGrid = true;
        updateWait = false;
        attemptBlocksAhead = false;
        hasSwitchedDirectionDuringBlocksAhead = false;
        doRestrictMovementChangeWhileCollidingWithBlock = false;
        hasReachedNextPosition = true;
        hasSwitchedDirection = false;
        currDir = new Direction(startDir);
        nPosition = transform.position + currDir.getVectorDirection();
        lastDir = currDir.getVectorDirection();
        preGameOver = false;
        Vector3 heading = currDir.getPlayerHeading();
        transform.localEulerAngles = heading;
        // Fetched here in case Reset runs before Start.
        if (rb == null)
            rb = GetComponent<Rigidbody>();

        rb.velocity = Vector3.zero;
        rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation |
                                    RigidbodyConstraints.FreezePositionX;
        rb.isKinematic = true;

        this.gameObject.SetActive(true);

    }

    /// <summary>
    /// A raycast 0.9 units ahead must hit a Block first; from that block, RaycastAll on layer 8
    /// then walks block to block along dir, collecting grounded blocks not seen before.
    /// </summary>
    public void _CheckForMultipleBlocksAhead(Vector3 dir)
    {
        // detect if player is about to hit multiple blocks
        RaycastHit hit;
        if (Physics.Raycast(transform.position, dir, out hit, 0.9f))
        {
            if (!hit.collider.gameObject.tag.Equals("Block"))
                return;

            ArrayList blocks = new ArrayList();


            Vector3 pos = hit.collider.transform.position;

            // Blocks are told apart by name, so two blocks sharing a name count as one.
            HashSet<string> set = new HashSet<string>();

            while (true)
            {
                RaycastHit[] hits = Physics.RaycastAll(pos, dir, 0.9f, 1 << 8);

                if (hits.Length < 1)
                    break;
                RaycastHit _hit = hits[0];

                bool noNewBlock = true;
                if (!set.Contains(_hit.collider.name) && _hit.collider.tag.Equals("Block"))
                {
                    set.Add(_hit.collider.name);
                    Block bl = _hit.collider.gameObject.GetComponent<Block>();
                    if (!bl.inAir)
                    {
                        // The block first hit is matched by name and never added to the chain.
                        if (!hit.collider.name.Equals(_hit.collider.name))
                        {
                            blocks.Add(_hit.collider.gameObject);
                            pos = _hit.collider.transform.position;
                            noNewBlock = false;
                        }
                    }


                }

                // If hits[0] brought nothing new, the rest are checked in array order and the walk
                // moves to the first new grounded block.
                for (int i = 1; i < hits.Length; i++)
                {

                    if (!hits[i].collider.gameObject.tag.Equals("Block"))
                        continue;

                    Block bl = hits[i].collider.gameObject.GetComponent<Block>();

                    if (set.Contains(bl.gameObject.name))
                        continue;

                    set.Add(bl.gameObject.name);
                    if (!bl.inAir)
                    {
                        if (!hit.collider.name.Equals(bl.gameObject.name))
                        {
                            blocks.Add(hits[i].collider.gameObject);
                            pos = hits[i].collider.transform.position;

                            noNewBlock = false;
                            break;
                        }
                    }
                }

                // Each pass either adds a new name or ends the walk, so the loop ends.
                if (noNewBlock)
                    break;

            }

            // For first block A and chain B, C: A and B get transform(..., false), C gets true; A
            // is deactivated, and B becomes Rubic with elapsedExplode 0.
            if (blocks.Count > 0)
            {

                Effects.instance.transform(hit.collider.gameObject, false);
                for (int i = 0; i < blocks.Count; i++)
                {
                    GameObject obj = blocks[i] as GameObject;

                    if (i == 0)
                    {
                        Effects.instance.transform(obj, false);
                    }
                    else
                        Effects.instance.transform(obj, true);


                }

                hit.collider.gameObject.SetActive(false);

                GameObject rubicObj = blocks[0] as GameObject;

                Block rubicBlock = rubicObj.GetComponent<Block>();


                if (rubicBlock != null)
                {

                    rubicBlock.SetType(BlockType.Rubic);
                    rubicBlock.elapsedExplode = 0;

                    SoundManager.instance.playRubicEffect();
                }
            }

        }


    }

    public IEnumerator GameOverAfter(float t)
    {
        // Setting this makes FixedUpdate sink the player and keeps the raycast branch from
        // starting another run while support is missing.
        preGameOver = true;
        yield return new WaitForSeconds(t);

        if (transform.position.y < -0.5f)
        {

            yield return null;
        }

        bool escapedGameOver = false;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 1.5f, 1 << 11))
        {
            // Landing on ground that is not destroyed cancels the game over; preGameOver is then
            // cleared.
            if (!hit.collider.gameObject.GetComponent<Ground>().destroyed)
                escapedGameOver = true;
        }

        if (!escapedGameOver)
        {
            gameOver = true;
            gameObject.SetActive(false);
            // Exact float equality: speed is true only when movementSpeed is exactly 2.75f, and
            // the other two flags work the same way.
            bool speed = movementSpeed == 2.75f;
            bool timer = GameManager.instance.explosionTime == GameManager.instance.standardExplosionTime + GameManager.instance.explosionBoostIncreaser;
            bool rubic = GameManager.instance._Prob_RubicType == 0.2f;
            // pc.restoreObj stays null if the player has not yet left any ground.
            this._state = new RestoreState(pc.restoreObj, currDir.getPlayerHeading(), GameManager.instance.getScore(), speed, timer, rubic);

            GameManager.instance.ChangeState(State.GameOver);
        }
        else
        {
            preGameOver = false;
            yield break;
        }

        yield return null;

    }

    public RestoreState _state;

    public bool preGameOver;


}
