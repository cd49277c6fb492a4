/*
 * Detects swipes from the first active touch: it records where that touch began and, when it ends,
 * logs a vertical and/or horizontal swipe whose length exceeds the serialized minimum for that
 * axis.
 */
using UnityEngine;

public class CharacterSwipe : MonoBehaviour {
    private PlayerDataManager pdManager;
	[SerializeField] private float minimumSwipeDistanceY;
	[SerializeField] private float minimumSwipeDistanceX;

    Touch t;
    Vector3 startPosition = Vector3.zero;

    // Use this for initialization
    void Start () {
        pdManager = PlayerDataManager.instance;
    }
	
	// Update is called once per frame
	void Update () {
		if (Input.touches.Length > 0) {
			t = Input.touches [0];		//store first touch instance
			switch (t.phase) {
			case TouchPhase.Began:
				startPosition = t.position;
				break;
			case TouchPhase.Ended:
				// The delta is in screen pixels, and each axis is tested on its own, so a diagonal
				// swipe can log two directions.
				Vector3 swipeDelta = (Vector3)t.position - startPosition;
				if (Mathf.Abs (swipeDelta.y) > minimumSwipeDistanceY) {
					if (swipeDelta.y > 0) { //UP
						Debug.Log("UP SWIPE!!!");
					} else { //DOWN
						Debug.Log("DOWN SWIPE!!!");
					}
				}

				if (Mathf.Abs (swipeDelta.x) > minimumSwipeDistanceX) {
					if (swipeDelta.x > 0) { //SWIPE RIGHT
						Debug.Log("SWIPE RIGHT");		
					} else { //SWIPE LEFT
						Debug.Log("SWIPE LEFT");	
					}
				}
			break;
			}
		}
	}
}
