using System.Collections;
using UnityEngine;

/// <summary>
/// The rotating flag keeps Start and OnEnable from starting a second coroutine while one is running;
/// OnDisable clears it so the loop ends.
/// </summary>
public class Coin : MonoBehaviour {
	private bool rotating;

	void Start () {
		if (!rotating) {
			StartCoroutine(Rotate());
		}
	}

	void OnEnable () {
		if (!rotating) {
			StartCoroutine(Rotate());
		}
	}

	void Awake () {
		if (rotating) {
			StartCoroutine(Rotate());
		}
	}

	void OnDisable () {
		rotating = false;
	}

	public IEnumerator Rotate() {
		rotating = true;
		// One step every 0.05 s, about 20 updates per second, independent of frame rate.
		while (rotating) {
			iTween.RotateUpdate(gameObject, iTween.Hash("rotation", Vector3.back));
			yield return new WaitForSeconds(0.05f);
		}
		yield return null;
	}
}
