/*
 * In Play state, casts each frame from the camera's look target toward the camera and logs an
 * error when a landed block stands between them.
 */
using UnityEngine;

public class CameraRotation : MonoBehaviour
{
    public Transform _lookat;

    private void Update()
    {
        if (!GameManager.instance.GetState().Equals(State.Play))
        {
            return;
        }

        if (_lookat == null)
        {
            // When no target is assigned, it is taken from the LookAt component on the first
            // child.
            _lookat = transform.GetChild(0).GetComponent<LookAt>()._lookat;
        }

        RaycastHit hit;
        Vector3 camDir = transform.position - _lookat.position;
        // The ray goes from the target toward the camera and ends at the camera.
        if (Physics.Raycast(_lookat.position, camDir, out hit, camDir.magnitude))
        {


            // Blocks still in the air are ignored.
            if (hit.collider.tag.Equals("Block") && !hit.collider.GetComponent<Block>().inAir)
            {
                Debug.LogError("Camera obstructed by object to look on player.");
            }
        }
        else
        {
            transform.LookAt(null);
        }
    }
}
