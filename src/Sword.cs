/*
 * Grades how hard the blade is swinging and plays its sound on a hit. Cut rates spin, and movement
 * along the blade's right axis, each against its own threshold and returns the larger result.
 * Update keeps z equal to y.
 */
using UnityEngine;

public class Sword : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		var pos = this.transform.position;
		pos.z = pos.y;

		this.transform.position = pos;
    }

    float ComputeDamage(float speed, float checkSpeed)
    {
        // With a threshold of 100, a speed of 120 gives 0, 200 gives 0.5 and 260 gives 1.
        if (speed < 1.5f*checkSpeed)
        {
            return 0f;
        }

        float damage = 0.5f;

        if (speed >= 2.5f * checkSpeed)
        {
            damage = 1f;
        }

        return damage;
    }

    float CutByRotation(float cutByVelocity)
    {
        var speed = Mathf.Abs(gameObject.rigidbody2D.angularVelocity);

        return ComputeDamage(speed, cutByVelocity);
    }

    float CutByLinearMovement(float cutByVelocity)
    {
        // Only velocity along the blade counts, and magnitude drops its sign.
        var linearVelocity = Vector3.Project(rigidbody2D.velocity, transform.right);

        return ComputeDamage(linearVelocity.magnitude, cutByVelocity);
    }

    public float Cut(float cutByVelocity, float cutByLinearVelocity)
    {
        float damageFromRotation = CutByRotation(cutByVelocity);
        float damageFromLinearMovement = CutByLinearMovement(cutByLinearVelocity);

       
        float maxDamage = Mathf.Max(damageFromRotation, damageFromLinearMovement);

        if (maxDamage > 0f)
        {
            // The log names rotation whenever it scored, even when linear movement scored more.
            if (damageFromRotation > 0f)
            {
                Debug.Log(string.Format("rot {0}", damageFromRotation));
            }
            else
            {
                Debug.Log(string.Format("lin {0}", damageFromLinearMovement));
            }

            GetComponent<AudioSource>().Play();
        }

        return maxDamage;
    }
}
