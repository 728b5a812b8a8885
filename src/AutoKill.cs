/*
 * Destroys its own GameObject time seconds after Start, by waiting in a coroutine.
 */
using UnityEngine;
using System.Collections;

public class AutoKill : MonoBehaviour {

    public float time = 1.0f;
	
	void Start () {
        StartCoroutine(KillSelf());
	}

    IEnumerator KillSelf() {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }
	
}
