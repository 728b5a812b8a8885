/*
 * Spawns monsters on an ellipse at a steady rate from the time StartSpawning runs until
 * StopSpawning clears the flag. Each frame Update asks ReadyToSpawn, then SpawnEnemy places the
 * prefab chosen by GetNextMonster, taking the front array above the horizontal axis and the back
 * array below it. Higher indices are picked as elapsed time nears gameDuration. Start hands
 * bloodStainsParent to Monster through a static field that every monster shares.
 */
using UnityEngine;
using System;

public class MonsterManager : MonoBehaviour
{
    public float maxRadius;
    public GameObject[] prefabs;
    public GameObject[] backPrefabs;
    public GameObject[] bloodStains;

    public float gameDuration;
    public Transform monsterParent;
    public Transform bloodStainsParent;
    public float monstersPerSecond;

    public float heightByWidthRatio;
    public float monsterSpeed;
    public float monsterSpeedVariation;
  
    public float swordCuttingVelocity;
    public float swordCuttingLinearVelocity;

    private float spawnStarted;
    private bool doSpawn;

    private float lastSpawnedTime;

    // Use this for initialization
    void Start()
    {
        Monster.bloodStainsParent = bloodStainsParent;
    }

    // Update is called once per frame
    void Update()
    {
        if (ReadyToSpawn())
        {
            SpawnEnemy(GetNextMonster());
        }
    }

    void FixedUpdate()
    {
    }

    bool ReadyToSpawn()
    {
        if (!doSpawn)
        {
            return false;
        }

        // A spawn happens once at least 1/monstersPerSecond seconds have passed: at 2 per second,
        // 0.6 s gives 1.2, so it fires.
        return (Time.time - lastSpawnedTime) * monstersPerSecond > 1;
    }

    void SpawnEnemy(int index)
    {
        lastSpawnedTime = Time.time;

        float angle = 2.0f * Mathf.PI * UnityEngine.Random.value;
        var radius = GetCurrentRadius();
        Vector3 position = new Vector3(radius * Mathf.Cos(angle), heightByWidthRatio * radius * Mathf.Sin(angle));

        // backPrefabs needs an entry for every index that prefabs can yield.
        var prefab = position.y > 0f ? prefabs[index] : backPrefabs[index];

        var go = GameObject.Instantiate(prefab, position, Quaternion.identity) as GameObject;
        go.SetActive(true);
        go.transform.SetParent(monsterParent);

        Monster monster = go.GetComponent<Monster>(); 
        // Speed lies between monsterSpeed and monsterSpeed plus the variation, and index 2 passes
        // 5 as the fifth argument.
        monster.StartMoving(this.gameObject, monsterSpeed + UnityEngine.Random.value * monsterSpeedVariation,  swordCuttingVelocity,  swordCuttingLinearVelocity,  1 + index*2, bloodStains[UnityEngine.Random.Range(0, bloodStains.Length)]);
    }

    private float GetCurrentRadius()
    {
        return maxRadius;
    }

    private int GetNextMonster()
    {
        var randomDelta = gameDuration/prefabs.Length/4;
        var randomed = UnityEngine.Random.Range(-randomDelta, randomDelta);

        var timeOffset = Mathf.Max(0, Time.time - spawnStarted + randomed);

        // With 60 s and 4 prefabs the jitter reaches 3.75 s. At 20 s with -3 jitter,
        // floor(17/60*4) gives 1, and after the end the index stays at the last one.
        return Mathf.Min(prefabs.Length -1, Mathf.FloorToInt((timeOffset / gameDuration) * prefabs.Length));
    }

    public void StartSpawning()
    {
        spawnStarted = Time.time;
        doSpawn = true;
        lastSpawnedTime = 0;
        FindObjectOfType<GameController>().SendMessage("StartFight");

        GetComponent<AudioSource>().Play();
    }

    public void StopSpawning()
    {
        this.doSpawn = false;
    }

    void OnGUI()
    {
        if (this.doSpawn)
        {
        }
    }
}
