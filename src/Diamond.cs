using UnityEngine;

public class Diamond : MonoBehaviour {
	
	// Update is called once per frame
	void FixedUpdate () {
        transform.Rotate(0f, 0f, 20f * Time.deltaTime);
	}
}
