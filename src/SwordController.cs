/*
 * Lets the player drag the sword with the mouse and retires it at the end. A press within 50
 * pixels starts a drag and stops the idle effect and animation. The first drag also starts monster
 * spawning and tells any Intro. Releasing the button or disabling the sword ends the drag and
 * restarts the idle effect and animation. FixedUpdate moves the rigidbody to the cursor inside a
 * box that shrinks as the game progresses. DisableSword glides the sword to SwordLastWayTarget
 * over one second, then destroys its parent.
 */
using UnityEngine;
using System.Collections;

public class SwordController : MonoBehaviour
{
    public GameObject sword;
    public ParticleSystem swordIdleEffect;
    public Animation swordIdleAnimation;
    public float whooshMaxAngle;
    public Transform SwordLastWayTarget;

    private Rigidbody2D _swordPoint;
    private bool _dragging;
    private bool _swordDisabled;
    private GameController _controller;

    private bool _firstDrag = true;

    // Use this for initialization
    void Start()
    {
        _controller = FindObjectOfType<GameController>();
        
        _swordPoint = GetComponent<Rigidbody2D>();
    }

    public void DisableSword()
    {
        _swordDisabled = true;
        StartCoroutine(LastWay());
    }

    System.Collections.IEnumerator LastWay()
    {
        // Waits for a physics step before it reads the start position.
        yield return new WaitForFixedUpdate();
        Vector2 startPos = _swordPoint.position;
        Vector2 targetPos = SwordLastWayTarget.position;

        var startTime = Time.time;

        const float duration = 1f;

        // Interpolates once per physics step, so t climbs from 0 toward 1 over the second.
        while (startTime > Time.time - duration)
        {
            _swordPoint.position = Vector2.Lerp (startPos, targetPos, (Time.time-startTime) / duration);
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForSeconds(0.3f); 

        // Destroying the parent removes this object along with it.
        Destroy(transform.parent.gameObject);

        yield return null;

        
    }
    // Update is called once per frame
    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var swordPosInScreenSpace = Camera.main.WorldToScreenPoint(transform.position);

            // The cast drops depth, so the distance is measured in screen pixels.
            var screenDistance = (Vector2)(swordPosInScreenSpace - Input.mousePosition);
            if (screenDistance.magnitude < 50f)
            {
                _dragging = true;

                if (swordIdleEffect.isPlaying)
                {
                    swordIdleEffect.Stop();
                }

                if (swordIdleAnimation.isPlaying)
                {
                    swordIdleAnimation.Stop();
                }

                if (_firstDrag)
                {
                    _firstDrag = false;
                    FindObjectOfType<MonsterManager>().StartSpawning();

                    Intro intro = FindObjectOfType<Intro>();
                    if (intro != null)
                    {
                        intro.SendMessage("StartFight");
                    }
                }
            }
            
        }

        // While the sword is disabled, this clears _dragging every frame even with the button
        // held. FixedUpdate then stops following the cursor and only LastWay moves the sword.
        if (!Input.GetMouseButton(0) || _swordDisabled)
        {
            _dragging = false;

            if (!swordIdleEffect.isPlaying)
            {
                swordIdleEffect.Play();
            }

            if (!swordIdleAnimation.isPlaying)
            {
                swordIdleAnimation.Play();
             
            }
        }

        Whoosh();
    }

    void FixedUpdate ()
    {
        if (_dragging)
        {
            var position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var gameProgress = _controller.GameProgress;
            // At progress 0, x spans 500 either side and y 350. At progress 1 these shrink to 200
            // and 100.
            position.x = Mathf.Clamp(position.x, -500 + gameProgress * 300, 500 - gameProgress*300);
            position.y = Mathf.Clamp(position.y, -350 + gameProgress*250, 350 - gameProgress*250);

            _swordPoint.MovePosition(position);
            
        }
    }

    private void Whoosh()
    {
        if (!_dragging)
        {
            return;
        }

        // eulerAngles.z lies between 0 and 360, so a whooshMaxAngle of 30 covers 150 to 210.
        var angle = sword.transform.rotation.eulerAngles.z;

        // Starts the whoosh while the blade is turned within whooshMaxAngle degrees of 180, unless it
        // is still playing.
        if (Mathf.Abs(angle - 180) < whooshMaxAngle && !GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Play();
        }
    }
}
