/*
 * Moves a monster straight toward the hero once StartMoving has supplied its target, speed, health
 * and cut thresholds, keeping z equal to y. A sword entering its trigger deals whatever Sword.Cut
 * returns; a positive cut pushes the monster back, tints it red for 0.2 seconds and kills it at
 * zero health. While touching the player it sends ApplyDamage at most once per second. Die leaves
 * a blood stain, capped at 30 in a list shared by all monsters, and spawns a death effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster : MonoBehaviour {

    float speed;
    GameObject hero;

    float cutByVelocity;
    float cutByLinearVelocity;
    float health;
    float keepRedSeconds;
    GameObject bloodStain;

    public static Transform bloodStainsParent;

    static List<GameObject> bloodStains = new List<GameObject>();

    public GameObject MonsterDeathEffect;
    public Transform EffectsParent;

    void Start() {

    }

    float _lastHitTime = 0;
    void Update() {
        // Speed stays 0 until StartMoving runs, so an unstarted monster neither moves nor clears
        // its red tint.
        if (speed == 0) {
            return;
        }
        
        if (keepRedSeconds > 0) {
            keepRedSeconds -= Time.deltaTime;
            if (keepRedSeconds <= 0) {
                GetMonsterRenderer().material.color = Color.white;
            }
        }
        
        Vector3 newPos = Vector3.MoveTowards(transform.position, hero.transform.position, speed * Time.deltaTime);
        newPos.z = newPos.y;
        transform.position = newPos;
    }

    void FixedUpdate() {
    }

    public void StartMoving(GameObject hero, float speed, float cutByVelocity, float cutByLinearVelocity, float health, GameObject bloodStain) {
        this.hero = hero;
        this.speed = speed;
        this.cutByVelocity = cutByVelocity;
        this.cutByLinearVelocity = cutByLinearVelocity;
        this.health = health;
        this.bloodStain = bloodStain;
        // Monsters spawned at positive x are mirrored horizontally by negating their x scale.
        if (transform.position.x > 0) {
            Vector3 monsterScale = transform.localScale;
            monsterScale.x = -monsterScale.x;
            transform.localScale = monsterScale;
        }
    }

    public void OnTriggerEnter2D(Collider2D other) {
        if (!other.CompareTag("Sword")) {
            return;
        }
        Sword sword = other.GetComponent<Sword>();
        float cut = sword.Cut(cutByVelocity, cutByLinearVelocity);
        if (cut > 0) {
            health -= cut;
            PushBack();
            if (health <= 0) {
                Die();
            }
        }
    }

    public void OnTriggerStay2D(Collider2D other) {
        // _lastHitTime starts at 0, so the first contact after the first second damages at once,
        // then at most once per second.
        if (other.CompareTag("Player") && _lastHitTime + 1 < Time.time) {
            _lastHitTime = Time.time;
            hero.SendMessage("ApplyDamage");
        }
    }

    public void PushBack() {
        // Moves away from the hero by 0.2 × speed units, e.g. 0.4 units at speed 2.
        Vector3 vectorFromHero =
            0.2f * speed * Vector3.Normalize(transform.position - hero.transform.position);
        Vector3 pos = transform.position + vectorFromHero;
        pos.z = pos.y;
        transform.position = pos;
        GetMonsterRenderer().material.color = Color.red;
        keepRedSeconds = 0.2f;
    }

    private Renderer GetMonsterRenderer() {
        var renderer = GetComponent<Renderer>();
        if (!renderer) {
            renderer = GetComponentInChildren<Renderer>();
        }
        return renderer;
    }

    void Die() {
        // Destroy takes effect at the end of the frame, so transform is still readable below.
        Destroy(gameObject);

        Vector3 deadBodyPos = transform.position;
        deadBodyPos.z = 400;
        GameObject newBloodStain = (GameObject)Instantiate(bloodStain, deadBodyPos, Quaternion.identity);
        newBloodStain.transform.SetParent(bloodStainsParent);

        bloodStains.Add(newBloodStain);
        // Keeps at most 30 stains: adding the 31st destroys and removes the oldest.
        if (bloodStains.Count > 30) {
            GameObject firstStain = bloodStains[0];
            Destroy(firstStain);
            bloodStains.Remove(firstStain);
        }

        GameObject effect = (GameObject) Instantiate(MonsterDeathEffect, transform.position, Quaternion.identity);
        effect.SetActive(true);
        effect.transform.SetParent(EffectsParent);
        Vector3 localPosition = effect.transform.localPosition;
        localPosition.z = -100;
        effect.transform.localPosition = localPosition;
    }
}
