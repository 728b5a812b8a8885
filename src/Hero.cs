/*
 * Holds the hero's hit points; monsters call ApplyDamage and the game controller calls Immortal,
 * both by SendMessage, after which damage is ignored.
 */
using UnityEngine;

public class Hero : MonoBehaviour {

    public float HitPoints;
    public Animation HitEffect;
    public AudioSource HitSound;

    bool _immortal = false;
    void Start () {
	}
	
	void Update () {
	}

    void ApplyDamage() {
        if (!_immortal) {
            HitPoints -= 1f;
            HitEffect.Play();
            HitSound.Play();
        }
    }

	void Immortal () {
		_immortal = true;
	}
}
