/*
 * Builds and runs the board for a block-dropping game. Start lays out a sizeX by sizeY grid of
 * positions, and spawnMap raises a pooled ground tile into each. Once every tile has reported in
 * and GameManager reaches PrepareToPlay2, the player is told to fall onto the grid. From then on,
 * SpawnBlocks drops pooled blocks onto ground near the player while the state is Play, at a rate
 * that grows with score, and other coroutines place diamonds and refill ground around a cell. The
 * iTween callback FadeInComplete and StartWhenFadedIn share the nFadedInGrounds counter, and
 * placement checks use raycasts against colliders tagged Ground, Block or Bomb.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Grid : MonoBehaviour
{
  /// <summary>
  /// Static, so one board size is shared by every Grid, and Unity does not serialize static fields,
  /// so these values hold unless code assigns them. The grid loops, CopyGrid, the fade-in target (9
  /// tiles for 3 by 3) and middleP all read them.
  /// </summary>
  [SerializeField]
  public static int sizeX = 3,
  sizeY =  3;//The width and height of the map
 
  //spaceX and spaceY are the spaces between blocks
  public int spaceX = 1,
  spaceY = 1;
  public int maxCoinPerGround = 1;
  public float probSpawnCoin = 0.3f;
  /// <summary>
  /// Holds the one Grid that Awake keeps.
  /// </summary>
  public static Grid SharedInstance;

  public Player player;

  public Color32[] colors;
  private List<Vector3[,]> prevGrids = new List<Vector3[,]>();
  /// <summary>
  /// Uses integer division in cell units, so with sizeX = sizeY = 3 this is (1, 0, 1). It is
  /// computed once when the Grid is created, so later changes to sizeX or sizeY do not move it.
  /// </summary>
  private Vector3 middleP = new Vector3(sizeX / 2, 0, sizeY / 2);

  /// <summary>
  /// Euler angles in degrees, applied in Start to the object pooler's transform.
  /// </summary>
  public Vector3 boardRotation;
  //In start, we set the blocks in a grid layout based on the sizeX and sizeY. 
  //We instatiate a new block and set the position where the block will be placed.

  [SerializeField]
  public Vector3[,] currentSpawnGrid;
  public GameObject prefabCube;

  private void Awake()
  {

    // The first Grid to wake claims SharedInstance, and any later one destroys its own GameObject.
    if (SharedInstance == null)
    {
      SharedInstance = this;
    }
    else if (SharedInstance != this)
    {
      Destroy(gameObject);
    }
    DontDestroyOnLoad(gameObject);
  }

  private bool hasInitGround;
  public int nFadedInGrounds;

  // Use this for initialization
  void Start()
  {

    // Filled before spawnMap runs, since spawnMap copies this array. Each cell holds index times
    // spacing, so cell (2, 1) with spacing 1 is (2, 0, 1), and with spacing 2 it is (4, 0, 2).
    currentSpawnGrid = new Vector3[sizeX, sizeY];

    ObjectPooler.SharedInstance.transform.rotation = Quaternion.Euler(boardRotation.x, boardRotation.y, boardRotation.z);

    for (int x = 0; x < sizeX; x++)
    {

      for (int y = 0; y < sizeY; y++)
      {
        currentSpawnGrid[x, y] = new Vector3(x * spaceX, 0, y * spaceY);

      }

    }
    // SpawnBlocks first waits 2.5 seconds and then idles until the state is Play, so blocks drop
    // only after the game has switched to Play.
    spawnMap();
    StartCoroutine(SpawnBlocks());

  }

  /// <summary>
  /// Places a pooled ground directly at p with no fade-in, so it is never counted in
  /// nFadedInGrounds.
  /// </summary>
  public void spawnGroundBlock(Vector3 p){
    GameObject ground = ObjectPooler.SharedInstance.getGround();
    ground.SetActive(true);
    ground.transform.position = p;
  }
  public void spawnMap()
  {

    Vector3[,] spawnVec = CopyGrid(currentSpawnGrid);
    // The counter is reset before any tile starts moving, and StartWhenFadedIn compares it with
    // sizeX * sizeY.
    nFadedInGrounds = 0;
    StartCoroutine(StartWhenFadedIn());

    for (int x = 0; x < sizeX; x++)
    {

      for (int y = 0; y < sizeY; y++)
      {

        // Each tile starts 10 units below its cell (y = -10), and GroundFadeIn lifts it to y = 0.
        Vector3 v = spawnVec[x, y];
        v.y = -10;

        GameObject ground = ObjectPooler.SharedInstance.getGround();
        ground.SetActive(true);
        ground.transform.position = v;

        StartCoroutine(GroundFadeIn(ground));

      }

    }

  }

  public IEnumerator StartWhenFadedIn() {

    while (true)
    {
      // Polls once per frame until the state is PrepareToPlay2 and the count equals sizeX * sizeY
      // exactly. Tiles that GroundFadeIn deactivates never call FadeInComplete, so they are not
      // counted.
      bool allowStart = GameManager.instance.GetState().Equals(State.PrepareToPlay2);
      if(allowStart && nFadedInGrounds == sizeX * sizeY){
        break;
      }
      yield return new WaitForEndOfFrame();
    }

// Runs once, and then the coroutine ends.
player.MakePlayerFallTowardsGrid();

    yield return null;
  }

  public IEnumerator SpawnCoins(){

    while(true){
      // Outside Play the loop rechecks every 3 seconds rather than every frame.
      if (!GameManager.instance.GetState().Equals(State.Play))
      {
        yield return new WaitForSeconds(3);
        continue;
      }
      //We want to spawn a coin near the player
      //So first check if a coin has to be spawned
      float cnormal = RandomFromDistribution.RandomRangeNormalDistribution(0, 1, RandomFromDistribution.ConfidenceLevel_e._95);
      // A draw over 0 to 1 is compared with the GameManager probability, so a larger
      // _Prob_SpawnCoin means coins more often.
      bool spawnCoin = cnormal <= GameManager.instance._Prob_SpawnCoin;
      if(spawnCoin){
       // These are the 49 cells of a 7 by 7 square around the player, including the player's own
       // cell, all at height 0.6.
       Vector3[] adjPos = getAdjacentPositions(player.gameObject.transform.position, 0.6f);
        List<Vector3> candidates = adjPos.ToList();
        while (true) {
          if(candidates.Count == 0){
            break;
          }
          //Choose random pos
          int idx = Random.Range(0, candidates.Count);

          Vector3 pos = candidates[idx];
          pos.y = 15;
          bool done = false;
          // Each ray starts at y = 15 and runs 20 units down to y = -5, and a Ground hit anywhere
          // along it accepts the cell. The diamond is placed at the candidate's height of 0.6 with
          // x and z rounded. For example, a player at x 2.4, z 1.7 with offset (-1, +2) gives
          // (1.4, 0.6, 3.7), which is placed at (1, 0.6, 4).
          RaycastHit[] hits = Physics.RaycastAll(pos, Vector3.down, 20);
          if (hits.Length > 0)
          {
            foreach (RaycastHit r in hits)
            {
              if (r.collider.tag.Equals("Ground"))
              {
                Vector3 p = candidates[idx];
                p.x = Mathf.RoundToInt(p.x);
                p.z = Mathf.RoundToInt(p.z);
                createDiamond(p);
                done = true;
                break;
              }
            }
          }

        

          if(done){
            break;
          }

          // A candidate without Ground beneath it is dropped and another is tried next frame; the
          // loop ends when one has Ground or none is left.
          candidates.RemoveAt(idx);
          yield return new WaitForEndOfFrame();
        }
      }
      
      // The next check waits a draw over 3 to 8 seconds, whether or not a coin was placed.
      float normal = RandomFromDistribution.RandomRangeNormalDistribution(3, 8, RandomFromDistribution.ConfidenceLevel_e._95);
      yield return new WaitForSeconds(normal);
    }

  }

  public GameObject createDiamond(Vector3 pos){
    GameObject diamondObj = ObjectPooler.SharedInstance.getDiamond();
    diamondObj.SetActive(true);
    diamondObj.transform.position = pos;
    return diamondObj;
  }

  public IEnumerator SpawnBlocks()
  {

    // Grace period of 2.5 seconds before the first wave.
    yield return new WaitForSeconds(2.5f);

    bool isPlaying = true;

    int maxBombs = 12;

    while (isPlaying)
    {
      //pause game after death
      if(!GameManager.instance.GetState().Equals(State.Play)){
        // Outside Play it polls every frame, so dropping resumes in the frame Play returns.
        yield return new WaitForEndOfFrame();
        continue;
      }

      int _score = GameManager.instance.getScore();
      //We want to bound the maximal number of blocks to maxBombs
      //y-intercept modifies the number of block to be skipped
      //limit
      float nBombsToSpawn = 1.443936f + 0.3789576f * _score + 0.0135583f * (_score * _score);
      // The count is quadratic in score and capped at maxBombs. Score 0 gives 1.44, score 10 about
      // 6.59 and score 17 about 11.80, and from score 18 (about 12.66) the cap of 12 applies.
      nBombsToSpawn = nBombsToSpawn < maxBombs ? nBombsToSpawn : maxBombs;
      if (GameManager.instance.GetState().Equals(State.Play))
      {
        // The wave size is a draw over 1 to nBombsToSpawn + 1, rounded, so at score 0 the range is
        // 1 to about 2.44.
        int nSpawns = Mathf.RoundToInt(RandomFromDistribution.RandomRangeNormalDistribution(1, nBombsToSpawn + 1, RandomFromDistribution.ConfidenceLevel_e._95));
       
        for (int i = 0; i < nSpawns; i++)
        {
          // Each drop is followed by a 0.5 to 1.6 second wait, which spreads one wave out over
          // time. A drop issued after the state has left Play returns without spawning.
          DropObjectFromAbove(null);

          float spawnNextAfter = RandomFromDistribution.RandomRangeNormalDistribution(0.5f, 1.6f, RandomFromDistribution.ConfidenceLevel_e._95);

          yield return new WaitForSeconds(spawnNextAfter);

        }


      }
      //Wait random time to spawn next row
      float delayNextSpawn = RandomFromDistribution.RandomRangeNormalDistribution(1, 2.5f, RandomFromDistribution.ConfidenceLevel_e._95)
                             * RandomFromDistribution.RandomRangeNormalDistribution(0.8f, 1.2f, RandomFromDistribution.ConfidenceLevel_e._95);

      // The pause between waves is the product of two draws, 1 to 2.5 and 0.8 to 1.2 seconds,
      // roughly 0.8 to 3 seconds when both stay in range.
      yield return new WaitForSeconds(delayNextSpawn);
    }

    yield return null;
  }

  /// <summary>
  /// Returns 49 points with x and z offset by -3 to +3 from targetPos in x-major order, each at
  /// height fallDistance. The target cell itself is included, and nothing is rounded.
  /// </summary>
  public Vector3[] getAdjacentPositions(Vector3 targetPos, float fallDistance)
  {
    Vector3[] adjPos = {
      new Vector3(targetPos.x - 3, fallDistance, targetPos.z - 3),
      new Vector3(targetPos.x - 3, fallDistance, targetPos.z - 2),
      new Vector3(targetPos.x - 3, fallDistance, targetPos.z - 1),
      new Vector3(targetPos.x - 3, fallDistance, targetPos.z - 0),
      new Vector3(targetPos.x - 3, fallDistance, targetPos.z + 1),
      new Vector3(targetPos.x - 3, fallDistance, targetPos.z + 2),
      new Vector3(targetPos.x - 3, fallDistance, targetPos.z + 3),

      new Vector3(targetPos.x - 2, fallDistance, targetPos.z - 3),
      new Vector3(targetPos.x - 2, fallDistance, targetPos.z - 2),
      new Vector3(targetPos.x - 2, fallDistance, targetPos.z - 1),
      new Vector3(targetPos.x - 2, fallDistance, targetPos.z - 0),
      new Vector3(targetPos.x - 2, fallDistance, targetPos.z + 1),
      new Vector3(targetPos.x - 2, fallDistance, targetPos.z + 2),
      new Vector3(targetPos.x - 2, fallDistance, targetPos.z + 3),

      new Vector3(targetPos.x - 1, fallDistance, targetPos.z - 3),
      new Vector3(targetPos.x - 1, fallDistance, targetPos.z - 2),
      new Vector3(targetPos.x - 1, fallDistance, targetPos.z - 1),
      new Vector3(targetPos.x - 1, fallDistance, targetPos.z - 0),
      new Vector3(targetPos.x - 1, fallDistance, targetPos.z + 1),
      new Vector3(targetPos.x - 1, fallDistance, targetPos.z + 2),
      new Vector3(targetPos.x - 1, fallDistance, targetPos.z + 3),

      new Vector3(targetPos.x - 0, fallDistance, targetPos.z - 3),
      new Vector3(targetPos.x - 0, fallDistance, targetPos.z - 2),
      new Vector3(targetPos.x - 0, fallDistance, targetPos.z - 1),
      new Vector3(targetPos.x - 0, fallDistance, targetPos.z - 0),
      new Vector3(targetPos.x - 0, fallDistance, targetPos.z + 1),
      new Vector3(targetPos.x - 0, fallDistance, targetPos.z + 2),
      new Vector3(targetPos.x - 0, fallDistance, targetPos.z + 3),

      new Vector3(targetPos.x + 1, fallDistance, targetPos.z - 3),
      new Vector3(targetPos.x + 1, fallDistance, targetPos.z - 2),
      new Vector3(targetPos.x + 1, fallDistance, targetPos.z - 1),
      new Vector3(targetPos.x + 1, fallDistance, targetPos.z - 0),
      new Vector3(targetPos.x + 1, fallDistance, targetPos.z + 1),
      new Vector3(targetPos.x + 1, fallDistance, targetPos.z + 2),
      new Vector3(targetPos.x + 1, fallDistance, targetPos.z + 3),

      new Vector3(targetPos.x + 2, fallDistance, targetPos.z - 3),
      new Vector3(targetPos.x + 2, fallDistance, targetPos.z - 2),
      new Vector3(targetPos.x + 2, fallDistance, targetPos.z - 1),
      new Vector3(targetPos.x + 2, fallDistance, targetPos.z - 0),
      new Vector3(targetPos.x + 2, fallDistance, targetPos.z + 1),
      new Vector3(targetPos.x + 2, fallDistance, targetPos.z + 2),
      new Vector3(targetPos.x + 2, fallDistance, targetPos.z + 3),

      new Vector3(targetPos.x + 3, fallDistance, targetPos.z - 3),
      new Vector3(targetPos.x + 3, fallDistance, targetPos.z - 2),
      new Vector3(targetPos.x + 3, fallDistance, targetPos.z - 1),
      new Vector3(targetPos.x + 3, fallDistance, targetPos.z - 0),
      new Vector3(targetPos.x + 3, fallDistance, targetPos.z + 1),
      new Vector3(targetPos.x + 3, fallDistance, targetPos.z + 2),
      new Vector3(targetPos.x + 3, fallDistance, targetPos.z + 3) };
    return adjPos;
  }

  public void DropObjectFromAbove(Vector3[] adjPos)
  {

    // Outside Play nothing is taken from the pool.
    if (!GameManager.instance.GetState().Equals(State.Play))
    {
      return;
    }

    //Spawn from above:
    //We spawn the block regardlessly of desired target position
    // I store the positions that we wont spawn next box
    //and remove the IDs afterwards



    ArrayList hVectors = ObjectPooler.SharedInstance.getActiveGroundCoordinates(player.gameObject.transform.position, 3f);
    // Candidates are the ground coordinates the pooler returns for the player's position and 3.
    // Walking backwards lets RemoveAt(i) drop an entry without shifting the ones still to check.
    for (int i = hVectors.Count - 1; i >= 0; i--)
    {
      Vector3 g = (Vector3)hVectors[i];

      //Check for cubes nearby
      ArrayList activeCubeV = ObjectPooler.SharedInstance.getActiveBlockCoordinates(g, 3);
      bool invalidIdx = false;
      foreach (Vector3 v in activeCubeV)
      {


        // Only blocks between y = -1 and y = 5 count, and those far above or below the board are
        // ignored.
        if (v.y < -1 || v.y > 5)
        {
          continue;
        }
        // Distance is measured in x and z only, so a counted block straight over the cell rules it
        // out. A block one cell away, at distance 1, is beyond 0.6 and does not.
        float distance = Vector3.Distance(new Vector3(v.x, 0, v.z), new Vector3(g.x, 0, g.z));
        if (Mathf.Abs(distance) < 0.6f)
        {
          //Mark idx for deletion cus active cube near
          invalidIdx = true;
          break;
        }

      }
      if (invalidIdx)
      {
        hVectors.RemoveAt(i);
      }

    }
    //hVectors contain all valid positions already
    //  Decide rubic or normal type
    if (hVectors.Count > 0)
    {
      // Rubic when the 0 to 1 draw is at or below _Prob_RubicType, otherwise Normal.
      bool useRubic = GameManager.instance._Prob_RubicType >= RandomFromDistribution.RandomRangeNormalDistribution(0, 1, RandomFromDistribution.ConfidenceLevel_e._95);

      GameObject pooledObject = ObjectPooler.SharedInstance.getCube();

      if (useRubic)
      {
        pooledObject.GetComponent<Block>().SetType(BlockType.Rubic);
      } else
      {
        pooledObject.GetComponent<Block>().SetType(BlockType.Normal);
      }
      pooledObject.GetComponent<Block>().setTime(GameManager.instance.explosionTime);
      pooledObject.SetActive(true);

      // The index is a draw over 0 to the number of free cells, truncated toward zero by the cast.
      // For example, 4 free cells and a draw of 2.7 picks index 2.
      int fall = (int)RandomFromDistribution.RandomRangeNormalDistribution(0, hVectors.Count, RandomFromDistribution.ConfidenceLevel_e._95);

      Vector3 posVAbove = roundVector((Vector3)hVectors[fall]);

      // An exact (-1, -1, -1), the same marker GetNorthHICell returns for an empty list, is
      // treated as no position.
      if (posVAbove.Equals(-1 * Vector3.one))
      {
        return;
      }

      // The block is marked in air, its timer reset and its digit set to 0, and it is made
      // non-kinematic so it falls under physics from the chosen point.
      pooledObject.GetComponent<Block>().inAir = true;
      pooledObject.transform.position = posVAbove;
      pooledObject.GetComponent<Block>().setTime(GameManager.instance.explosionTime);
      pooledObject.GetComponent<Block>().changeDigit(0);
      pooledObject.GetComponent<Rigidbody>().isKinematic = false;

    }







  }

    





    /// <summary>
    /// Shuffles arr in place. Random.Range with int arguments excludes its max, so i + 1 lets j
    /// range over 0..i, and each order is equally likely.
    /// </summary>
    public void ShuffleArrayVector(Vector3[] arr)
  {
    //Fisher-Yates shuffle
    for (int i = arr.Length - 1; i > 0; i--)
    {
      int j = Random.Range(0, i + 1);

      //swap
      Vector3 temp = arr[i];
      arr[i] = arr[j];
      arr[j] = temp;

    }
  }

public Vector3 roundVector(Vector3 v){
		// Mathf.RoundToInt sends halves to the even integer, so (2.5, -0.5, 3.5) becomes (2, 0,
		// 4).
		return new Vector3 (Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
}

  public Vector3 roundVectorCeil(Vector3 v){
		// Rounds toward positive infinity, so (-1.2, 0.5, 2) becomes (-1, 1, 2).
		return new Vector3 (Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y), Mathf.CeilToInt(v.z));
}

  public Vector3 roundVectorFloor(Vector3 v){
		// Rounds toward negative infinity, so (-1.2, 0.5, 2) becomes (-2, 0, 2).
		return new Vector3 (Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
}
/// <summary>
/// The sign of each roundTo component picks the rule for that axis: positive ceils, negative floors
/// and zero keeps the value. For example, v = (1.3, 0.7, -2.4) with roundTo = (1, 0, -1) gives (2,
/// 0.7, -3).
/// </summary>
public Vector3 roundVectorPerAxis(Vector3 v, Vector3 roundTo){
  float x = v.x;
  float y = v.y;
  float z = v.z;
    if(roundTo.x != 0){
      x = roundTo.x > 0 ? Mathf.CeilToInt(x) : Mathf.FloorToInt(x);
    }
    if(roundTo.y != 0){
      y = roundTo.y > 0 ? Mathf.CeilToInt(y) : Mathf.FloorToInt(y);
    }
    if(roundTo.z != 0){
      z = roundTo.z > 0 ? Mathf.CeilToInt(z) : Mathf.FloorToInt(z);
    }
		return new Vector3 (x,y,z);
}

  /// <summary>
  /// Returns the entry with the largest x, and ties keep the earliest since only a strictly larger
  /// x replaces n. An empty list gives (-1, -1, -1), and a non-Vector3 entry makes the unboxing
  /// cast throw.
  /// </summary>
  public Vector3 GetNorthHICell(ArrayList adjs){

    if(adjs.Count == 0) {
      return new Vector3(-1,-1,-1);
    }
    Vector3 n = (Vector3)adjs[0];
       
    foreach (Vector3 v in adjs)
    {
      if(n.x < v.x){
        n = v;
      }
    }
    

    return n;
  }

  public IEnumerator GroundFadeIn(GameObject ground)
  {

    //DIRTY FIX GROUNDS DONT STACK
    ground.GetComponent<Ground>().fadingIn = true;
    RaycastHit hit;
    // Physics.Raycast reports the nearest hit within 40 units above the tile. If that hit is
    // another Ground, this tile is deactivated at once with its flag cleared and never reaches
    // FadeInComplete.
    if(Physics.Raycast(ground.transform.position, Vector3.up, out hit, 40)){
      if(hit.collider.tag.Equals("Ground") && !hit.collider.name.Equals(ground.name)){
      ground.SetActive(false);
      ground.GetComponent<Ground>().fadingIn = false;
      yield break;
      }
    }
       Rigidbody r = ground.GetComponent<Rigidbody>();
      
    //CANT WARRANT THAT GROUND IS SPAWNED BELOW 5 !!!
     r.isKinematic = false;

    // iTween moves only y to 0 over one second at constant speed, then calls FadeInComplete on
    // this Grid's GameObject with the tile as argument.
    iTween.MoveTo(ground.gameObject, iTween.Hash("y",0, "time", 1f, "oncomplete", "FadeInComplete", "oncompletetarget", gameObject, "oncompleteparams", ground, "easetype", "linear", "looptype", "none"));
    // This runs in the same frame the tween starts, so the body ends kinematic with zero velocity,
    // and the tween rather than gravity moves it.
    r.velocity = Vector3.zero;
    r.isKinematic = true;
    yield return null;
}

  public void FadeInComplete(GameObject g)
  {

    // Counts this tile for StartWhenFadedIn, sets y to exactly 0 and clears fadingIn.
    nFadedInGrounds++;
    Vector3 q = g.transform.position;
    q.y = 0;
		g.transform.position = q;
    g.GetComponent<Ground>().fadingIn = false;
    //clean up iTween components
  List<iTween> l = new List<iTween>();
    l.Select(r => r.GetComponent<iTween>()).ToList();
    if (l.Count > 0)
    {

      //Итерируем через все компоненты итвин для удаления после окончания жизни
      int i = 0;
      foreach (iTween itw in l)
      {
        Destroy(itw);
        i++;
      }
    }
  }

  public Vector3 getCenterPosition()
  {

    // Gives (1, 0, 1) on a 3 by 3 board. The value is in cell units, so it matches the world
    // position only while spaceX and spaceY are 1.
    return middleP;
  }

  public Vector3[,] CopyGrid(Vector3[,] oldGrid)
  {

    // The copy is sized from the static sizeX and sizeY, so oldGrid must be at least that large or
    // indexing throws IndexOutOfRangeException. Vector3 is a struct, so the copy shares nothing
    // with oldGrid.
    Vector3[,] copy =  new Vector3[sizeX, sizeY];
    for (int a = 0; a < sizeX; a++)
    {
      for (int b = 0; b < sizeY; b++)
      {

        copy[a, b] = new Vector3(oldGrid[a, b].x, oldGrid[a, b].y, oldGrid[a, b].z);
      }
    }
    return copy;
  }

  public ArrayList CheckIfAdjPosIsWithinGrid(Vector3[] adjs)
  {

    ArrayList validPositions = new ArrayList();

    foreach (Vector3 v in adjs)
    {
      bool isFree = true;

      bool onGround = false;
      bool onCube = false;
      // A point is kept when a ray from it straight down within 30 units meets Ground and meets no
      // Block or Bomb. The order of adjs is kept, and duplicates are not merged.
      RaycastHit[] hits = Physics.RaycastAll(v, Vector3.down, 30);
      foreach (RaycastHit hit in hits)
      {
        if (hit.collider.tag.Equals("Ground"))
        {
          onGround = true;
        }
        if (hit.collider.tag.Equals("Bomb") || hit.collider.tag.Equals("Block"))
        {
          isFree = false;
        }
      }
      //Keep positions above ground that are free (isFree == true).

      if (onGround && isFree && !onCube)
      {
        validPositions.Add(v);
      }
    }
    return validPositions;
  }

  public void SetPlayerRef(Player p){
    this.player = p;
  }

  public void SpawnOneGroundInAllDirections(Vector3 centerGround){
    // The refill starts after 0.1 seconds, in a coroutine on this Grid.
    StartCoroutine(routineSpawn(0.1f, centerGround));
  }

  IEnumerator routineSpawn(float t, Vector3 center){
    yield return new WaitForSeconds(t);

    float x = center.x;
    float z = center.z;
    // Covers 81 cells with offsets -4 to +4 in x and z around center, each with y = -3 as the ray
    // origin.
    float fallDistance = -3;
    Vector3[] adjPos = {
        new Vector3(x - 4, fallDistance, z - 4),
        new Vector3(x - 4, fallDistance, z - 3),
        new Vector3(x - 4, fallDistance, z - 2),
        new Vector3(x - 4, fallDistance, z - 1),
        new Vector3(x - 4, fallDistance, z - 0),
        new Vector3(x - 4, fallDistance, z + 1),
        new Vector3(x - 4, fallDistance, z + 2),
        new Vector3(x - 4, fallDistance, z + 3),
        new Vector3(x - 4, fallDistance, z + 4),
        
         new Vector3(x - 3, fallDistance, z - 4),
        new Vector3(x - 3, fallDistance, z - 3),
        new Vector3(x - 3, fallDistance, z - 2),
        new Vector3(x - 3, fallDistance, z - 1),
        new Vector3(x - 3, fallDistance, z - 0),
        new Vector3(x - 3, fallDistance, z + 1),
        new Vector3(x - 3, fallDistance, z + 2),
        new Vector3(x - 3, fallDistance, z + 3),
        new Vector3(x - 3, fallDistance, z + 4),
        
        new Vector3(x - 2, fallDistance, z - 4),
        new Vector3(x - 2, fallDistance, z - 3),
        new Vector3(x - 2, fallDistance, z - 2),
        new Vector3(x - 2, fallDistance, z - 1),
        new Vector3(x - 2, fallDistance, z - 0),
        new Vector3(x - 2, fallDistance, z + 1),
        new Vector3(x - 2, fallDistance, z + 2),
        new Vector3(x - 2, fallDistance, z + 3),
        new Vector3(x - 2, fallDistance, z + 4),
        
        new Vector3(x - 1, fallDistance, z - 4),
        new Vector3(x - 1, fallDistance, z - 3),
        new Vector3(x - 1, fallDistance, z - 2),
        new Vector3(x - 1, fallDistance, z - 1),
        new Vector3(x - 1, fallDistance, z - 0),
        new Vector3(x - 1, fallDistance, z + 1),
        new Vector3(x - 1, fallDistance, z + 2),
        new Vector3(x - 1, fallDistance, z + 3),
        new Vector3(x - 1, fallDistance, z + 4),
        
        new Vector3(x - 0, fallDistance, z - 4),
        new Vector3(x - 0, fallDistance, z - 3),
        new Vector3(x - 0, fallDistance, z - 2),
        new Vector3(x - 0, fallDistance, z - 1),
        new Vector3(x - 0, fallDistance, z - 0),
        new Vector3(x - 0, fallDistance, z + 1),
        new Vector3(x - 0, fallDistance, z + 2),
        new Vector3(x - 0, fallDistance, z + 3),
        new Vector3(x - 0, fallDistance, z + 4),
        
         new Vector3(x + 1, fallDistance, z - 4),
        new Vector3(x + 1, fallDistance, z - 3),
        new Vector3(x + 1, fallDistance, z - 2),
        new Vector3(x + 1, fallDistance, z - 1),
        new Vector3(x + 1, fallDistance, z - 0),
        new Vector3(x + 1, fallDistance, z + 1),
        new Vector3(x + 1, fallDistance, z + 2),
        new Vector3(x + 1, fallDistance, z + 3),
        new Vector3(x + 1, fallDistance, z + 4),
        
        new Vector3(x + 2, fallDistance, z - 4),
        new Vector3(x + 2, fallDistance, z - 3),
        new Vector3(x + 2, fallDistance, z - 2),
        new Vector3(x + 2, fallDistance, z - 1),
        new Vector3(x + 2, fallDistance, z - 0),
        new Vector3(x + 2, fallDistance, z + 1),
        new Vector3(x + 2, fallDistance, z + 2),
        new Vector3(x + 2, fallDistance, z + 3),
        new Vector3(x + 2, fallDistance, z + 4),
        
        new Vector3(x + 3, fallDistance, z - 4),
        new Vector3(x + 3, fallDistance, z - 3),
        new Vector3(x + 3, fallDistance, z - 2),
        new Vector3(x + 3, fallDistance, z - 1),
        new Vector3(x + 3, fallDistance, z - 0),
        new Vector3(x + 3, fallDistance, z + 1),
        new Vector3(x + 3, fallDistance, z + 2),
        new Vector3(x + 3, fallDistance, z + 3),
        new Vector3(x + 3, fallDistance, z + 4),
        
        new Vector3(x + 4, fallDistance, z - 4),
        new Vector3(x + 4, fallDistance, z - 3),
        new Vector3(x + 4, fallDistance, z - 2),
        new Vector3(x + 4, fallDistance, z - 1),
        new Vector3(x + 4, fallDistance, z - 0),
        new Vector3(x + 4, fallDistance, z + 1),
        new Vector3(x + 4, fallDistance, z + 2),
        new Vector3(x + 4, fallDistance, z + 3),
        new Vector3(x + 4, fallDistance, z + 4) };

    foreach(Vector3 p in adjPos){
      // Rays start 3 units below the board and reach 5 units up, to y = 2, hitting only layer 11.
      // A cell is refilled only if no Ground that is not destroyed is found in that span.
      RaycastHit[] hits = Physics.RaycastAll(p, Vector3.up, 5, 1 << 11);
      if(hits.Length > 0){
        bool shouldSpawn = true;
        foreach(RaycastHit hit in hits){
          if(hit.collider.tag.Equals("Ground") && !hit.collider.GetComponent<Ground>().destroyed){
            shouldSpawn = false;
          }
        }
        // New tiles start at y = 0, so the fade-in tween has no height to cover but still runs the
        // upward overlap check and counts the tile in FadeInComplete.
        if(shouldSpawn){
          GameObject ground = ObjectPooler.SharedInstance.getGround();
        Vector3 pAbove = p;
        pAbove.y = 0;
        ground.transform.position = pAbove;
        ground.SetActive(true);
          StartCoroutine(GroundFadeIn(ground));
        }
      } else {
          // Nothing on layer 11 was hit in the span, so a tile is placed the same way as above.
          GameObject ground = ObjectPooler.SharedInstance.getGround();
        Vector3 pAbove = p;
        pAbove.y = 0;
        ground.transform.position = pAbove;
        ground.SetActive(true);
        StartCoroutine(GroundFadeIn(ground));
      }
      
    }
    yield return null;
  }

    

}
