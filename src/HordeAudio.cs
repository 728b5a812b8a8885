/*
 * Declares a component whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class HordeAudio : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
	}
}
