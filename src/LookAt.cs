/*
 * Keeps a camera following a target transform and fades out blocks that come between them. Each
 * LateUpdate, the camera moves only once the target plus _offset leaves a box of half-size boundX
 * by boundZ around it, and that move is smoothed by speed. ResetCamera and SetLookAt set the
 * camera's position directly, and CenterCamera lets that following keep running outside the Play
 * state. A coroutine started in Start casts a ray from the target toward the camera each frame. It
 * marks the grounded blocks it hits as transparent and clears that mark once they are inactive or
 * too far from the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LookAt : MonoBehaviour
{
    public Transform _lookat;
    public Vector3 _offset;
    public Vector3 startOffset;
    /// <summary>
    /// Any component equal to exactly 1 replaces that axis of the target position with 0 before the
    /// offset is added, pinning the camera on that axis.
    /// </summary>
    public Vector3 freezePos = Vector3.zero;
    public Vector3 lastRecordedPlayerPos = Vector3.zero;
    Vector3 _startOffset;
    public float boundX;
    public float boundZ;
    public float speed;
    public float startDelay = 0.5f;
    public Vector3 desiredPosition;
    bool adjustCamera;
    public Vector3 relativeDist;
    public Vector3 startAngles;
    public bool orbitAround;

    void Start()
    {
        adjustCamera = false;
        startAngles = transform.localEulerAngles;
        StartCoroutine(opaqueObstructedBlocks());
    }

    public void ResetCamera()
    {
        Vector3 startPosition = _lookat.GetComponent<Player>().startPos;
        startPosition.y = freezePos.y == 1 ? 0 : startPosition.y;
        startPosition.x = freezePos.x == 1 ? 0 : startPosition.x;
        startPosition.z = freezePos.z == 1 ? 0 : startPosition.z;

        startPosition += _offset;
        transform.position = startPosition;
        relativeDist = transform.position - _lookat.position;
        // startOffset keeps this offset so getPos can rebuild the reset position even after
        // _offset changes.
        startOffset = _offset;
        orbitAround = false;
        transform.eulerAngles = startAngles;
    }

    void LateUpdate()
    {
        // adjustCamera is set only by CenterCamera and cleared only in Start, so once it is set
        // the camera follows in every state.
        if (!GameManager.instance.gameState.Equals(State.Play) && !adjustCamera)
            return;

        if (_lookat == null)
            return;

        Vector3 moveTo = Vector3.zero;
        
        // Example: target x plus offset is 10, camera x is 7 and boundX is 2, so the difference is
        // 3 and moveTo.x becomes 1, leaving the camera exactly boundX short of the target.
        float boundDifferenceX = _lookat.position.x + _offset.x - transform.position.x;
        float boundDifferenceZ = _lookat.position.z + _offset.z - transform.position.z;

        if (boundDifferenceX > boundX || boundDifferenceX < -boundX)
        {
            if (transform.position.x < _lookat.position.x + _offset.x)
                moveTo.x = boundDifferenceX - boundX;
            else
                moveTo.x = boundDifferenceX + boundX;
        }

        if (boundDifferenceZ > boundZ || boundDifferenceZ < -boundZ)
        {
            if (transform.position.z < _lookat.position.z + _offset.z)
                moveTo.z = boundDifferenceZ - boundZ;
            else
                moveTo.z = boundDifferenceZ + boundZ;
        }

        desiredPosition = transform.position + moveTo;
        // speed is the fraction of the gap closed each frame, so 1 snaps to desiredPosition and 0
        // never moves.
        transform.position = Vector3.Lerp(transform.position, desiredPosition, speed);
    }

    public Vector3 getPos()
    {
        Vector3 a = _lookat.transform.position;
        a.y = freezePos.y == 1 ? 0 : a.y;
        a.x = freezePos.x == 1 ? 0 : a.x;
        a.z = freezePos.z == 1 ? 0 : a.z;
        // getPos differs from getNewPos only in adding startOffset instead of the current _offset.
        a += startOffset;
        return a;
    }

    public Vector3 getNewPos()
    {
        Vector3 a = _lookat.transform.position;
        a.y = freezePos.y == 1 ? 0 : a.y;
        a.x = freezePos.x == 1 ? 0 : a.x;
        a.z = freezePos.z == 1 ? 0 : a.z;
        a += _offset;
        return a;
    }

    public void SetLookAt(Transform t)
    {
        _lookat = t;
        // The camera jumps to the new target at once, without the LateUpdate smoothing.
        transform.position = getNewPos();
    }

    public void CenterCamera()
    {
        adjustCamera = true;
    }

    public IEnumerator opaqueObstructedBlocks()
    {
        ArrayList blocks = new ArrayList();

        while (true)
        {
            // On GameOver the tracked list is emptied without touching the blocks' isTransparent
            // flags.
            if (GameManager.instance.GetState().Equals(State.GameOver) && blocks.Count > 0)
            {
                blocks.Clear();
                yield return new WaitForEndOfFrame();
                continue;
            }
            if (!GameManager.instance.GetState().Equals(State.Play))
            {
                yield return new WaitForEndOfFrame();
                continue;
            }

            // Check for camera to be obstructed
            Vector3 camDir = this.transform.position - _lookat.position;

            RaycastHit rhCamera;
            // The ray runs from the player to the camera, and only the first collider it hits is
            // checked.
            if (Physics.Raycast(_lookat.position, camDir, out rhCamera, camDir.magnitude) && rhCamera.collider.tag.Equals("Block"))
            {
                Block b = rhCamera.collider.GetComponent<Block>();
                // Blocks flagged inAir are never made transparent.
                if (!b.inAir)
                {
                    // prevent adding multiple instances of the same block
                    if (blocks.Count > 0)
                    {
                        bool add = true;
                        foreach (Block _b in blocks)
                        {
                            // Duplicates are matched by GameObject name, and the yield below
                            // spreads this scan over one frame per tracked block.
                            if (_b.name.Equals(b.name))
                            {
                                add = false;
                                break;
                            }
                            yield return null;
                        }
                        if (add)
                        {
                            blocks.Add(b);
                        }
                    }
                    else
                    {
                        blocks.Add(b);
                    }
                    // This runs even for a block that is already tracked, so the flag is refreshed
                    // every frame it blocks the view.
                    b.isTransparent = true;
                }
            }

            // remove blocks behind player
            if (blocks.Count > 0)
            {
                // The list is walked backward so that RemoveAt does not shift entries not yet
                // visited.
                for (int i = blocks.Count - 1; i >= 0; i--)
                {
                    Block b = blocks[i] as Block;

                    if (!b.gameObject.activeSelf)
                    {
                        b.isTransparent = false;
                        blocks.RemoveAt(i);
                        yield return null;
                        continue;
                    }

                    float dist = Vector3.Distance(_lookat.transform.position, b.transform.position);

                    // A block farther than 1.29 units from the target is restored to opaque and
                    // dropped.
                    if (dist > 1.29f)
                    {
                        b.isTransparent = false;
                        blocks.RemoveAt(i);
                    }
                    yield return null;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
