/*
 * Runs one timed fight and its two endings. The StartFight coroutine turns elapsed time into
 * GameProgress, going from 0 to 1 over GameTime seconds. Each frame it uses that value to raise
 * the god light's alpha, lower the Dark child's shader _Value, swap hero sprites and start three
 * sword dialogs at fixed seconds. Update watches the hero's hit points and the Space key: a
 * negative value sets _defeat and starts Defeat, while a timer that runs out without a defeat
 * starts Win. Both endings stop monster spawning and make the hero immortal through SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameController : MonoBehaviour {

    Hero _hero;

    bool _defeat;
    bool _win;
    MeshRenderer darkRenderer;
	
    public float GameProgress = 0f;

    public GameObject GameOverPanel;
	public ParticleSystem WinEffect;

    public GameObject WinPanel;

    public AudioSource Horde;
    public AudioSource GodSound;
    public AudioSource Music;

    public SpriteRenderer GodLight;

    public SpriteRenderer HeroImage;
    public Sprite[] HeroSprites;
    public GameObject HeroBallon;
    public GameObject SwordBallon;
    public Text HeroText;
    public Text SwordText;

    public GameObject PausePanel;
	
    /// <summary>
    /// Fight length in seconds; with the default 220, the dialogs at 51, 100 and 150 seconds fall
    /// at a progress of roughly 0.23, 0.45 and 0.68.
    /// </summary>
    public float GameTime = 220f;
	
    bool _pause = false;
    /// <summary>
    /// Becomes true the first time a toggle sees the music playing, and then stays true; unpausing
    /// only restarts the music once this is set.
    /// </summary>
    bool musicAlreadyStarted = false;

    public void Awake() {
        _hero = FindObjectOfType<Hero>();
        darkRenderer = transform.FindChild("Dark").GetComponent<MeshRenderer>();
    }

    IEnumerator StartFight() {
        bool dialog1Started = false;
        bool dialog2Started = false;
        bool dialog3Started = false;
        int heroSprite = 0;
        float startTime = Time.time;
	    // Loops while elapsed time is below GameTime, so GameProgress stays under 1 inside the
	    // loop and the hero sprite index below reaches 3 at most.
	    while (startTime > Time.time - GameTime) {
            GameProgress = (Time.time - startTime) / GameTime;
            GameProgress = Mathf.Clamp(GameProgress, 0f, 1f);
            Color c = GodLight.color;
            c.a = GameProgress;
            GodLight.color = c;
		
		    //BlockVision
            float k = GameProgress*0.5f;
		    darkRenderer.material.SetFloat("_Value", 0.5f -k);
		
            // Four equal stages of progress pick sprites 0 to 3, e.g. progress 0.6 gives (int)2.4
            // = 2; the sprite is only reassigned when the index changes.
            int newHeroSprite = (int) (GameProgress*4f);
            newHeroSprite = Mathf.Clamp(newHeroSprite, 0, HeroSprites.Length - 1);
            if (heroSprite != newHeroSprite) {
                heroSprite = newHeroSprite;
                HeroImage.sprite = HeroSprites[heroSprite];
            }

            // Each flag makes its dialog start once, on the first frame past its threshold.
            if (Time.time - startTime > 51f && !dialog1Started) {
                dialog1Started = true;
                StartCoroutine(Dialog1());
            }

            if (Time.time - startTime > 100f && !dialog2Started) {
                dialog2Started = true;
                StartCoroutine(Dialog2());
            }
            
            if (Time.time - startTime > 150f && !dialog3Started) {
                dialog3Started = true;
                StartCoroutine(Dialog3());
            }

            yield return null;
        }
        // A set _defeat flag blocks a win after a defeat.
        if (!_defeat) {
            _win = true;
            StartCoroutine(Win());
        }
	}

    IEnumerator Dialog1() {
        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "Are you alive, hero?";

        yield return new WaitForSeconds(4f);
        
        HeroBallon.SetActive(true);
        SwordBallon.SetActive(false);
        HeroText.text = "Argh.";
        yield return new WaitForSeconds(1f);
        HeroText.text = "Argh..";
        yield return new WaitForSeconds(1f);
        HeroText.text = "Argh...";

        yield return new WaitForSeconds(2f);

        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "Sounds like \"Yes\"";

        yield return new WaitForSeconds(4f);

        HeroBallon.SetActive(false);
        SwordBallon.SetActive(false);
    }

    IEnumerator Dialog2() {
        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "There are too many of them";

        yield return new WaitForSeconds(4f);
        SwordText.text = "Do you think we can protect the hero?";

        yield return new WaitForSeconds(4f);

        HeroBallon.SetActive(true);
        SwordBallon.SetActive(false);
        HeroText.text = "Ugh... wha?";

        yield return new WaitForSeconds(4f);

        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "Get up, hero! Quick!";

        yield return new WaitForSeconds(4f);

        HeroBallon.SetActive(false);
        SwordBallon.SetActive(false);
    }
	
    IEnumerator Dialog3() {
        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "Is it a snowman there?";

        yield return new WaitForSeconds(4f);
        SwordText.text = "Oh, no. Just another bunch of monsters";

        yield return new WaitForSeconds(4f);
        SwordText.text = "You can't swing me forever, can you?";

        yield return new WaitForSeconds(4f);
        SwordText.text = "Your hand must be bleeding already";

        yield return new WaitForSeconds(4f);
        SwordText.text = "HURRY UP, HERO!";

        yield return new WaitForSeconds(4f);

        HeroBallon.SetActive(true);
        SwordBallon.SetActive(false);
        HeroText.text = "Give me a second...";

        yield return new WaitForSeconds(4f);

        HeroBallon.SetActive(false);
        SwordBallon.SetActive(false);
    }

    void Update() {
        // Defeat needs hit points below zero, not at zero: a hero starting at 3 is defeated on the
        // fourth ApplyDamage.
        if (_hero.HitPoints < 0 && !_defeat) {
            _defeat = true;
            StopCoroutine("StartFight");
            StartCoroutine( Defeat() );
        }
        
        if (Input.GetKeyDown(KeyCode.Space)) {
            TogglePause();
        }
    }
	
    IEnumerator Defeat() {
        FindObjectOfType<MonsterManager>().StopSpawning();
        _hero.SendMessage("Immortal");
		float startTime = Time.time;
		// Fades from whatever _Value the fight left down to -1 over one second, then shows the
		// game over panel.
		float startDarkValue = darkRenderer.material.GetFloat("_Value");
		while (startTime > Time.time - 1f) {
			float k = (Time.time - startTime)/1f;
			darkRenderer.material.SetFloat("_Value", Mathf.Lerp(startDarkValue, -1f, k));
			yield return null;
		}
		GameOverPanel.SetActive(true);
        yield return null;
    }
	
	/// <summary>
	/// Disables the sword, then plays a fixed sprite sequence using indices 4 to 8, so HeroSprites
	/// needs at least nine entries, and then clears the field.
	/// </summary>
	IEnumerator Win() {
        FindObjectOfType<MonsterManager>().StopSpawning();
		_hero.SendMessage("Immortal");
        FindObjectOfType<SwordController>().DisableSword();
        HeroImage.sprite = HeroSprites[4];
        yield return new WaitForSeconds(1.3f);
        HeroImage.sprite = HeroSprites[5];
        yield return new WaitForSeconds(.3f);
        HeroImage.sprite = HeroSprites[6];
        yield return new WaitForSeconds(.3f);
        HeroImage.sprite = HeroSprites[7];
        yield return new WaitForSeconds(.3f);
        HeroImage.sprite = HeroSprites[8];
        GodSound.Play();
        Horde.Stop();

        WinEffect.Play();


        yield return new WaitForSeconds(0.2f);

        // Only the first 50 monsters found get Die, with its death effect and blood stain; the
        // rest are destroyed without either.
        int limit = 50;
        foreach (Monster monster in FindObjectsOfType<Monster>()) {
            if (limit > 0) {
                limit -= 1;
                monster.SendMessage("Die");
            } else {
                Destroy(monster.gameObject);
            }
        }			

		WinPanel.SetActive(true);
		WinPanel.GetComponent<Animation>().Play();
	}

	public void Restart() {
        // Resets the time scale first, since a reload after pausing would otherwise keep
        // Time.timeScale at 0.
        Time.timeScale = 1f;
        Application.LoadLevel(Application.loadedLevel);
    }


    public void TogglePause() {
        _pause = !_pause;
        PausePanel.SetActive(_pause);
        // A zero time scale also freezes Time.time and WaitForSeconds, so the fight timer and the
        // dialogs halt while paused.
        Time.timeScale = _pause ? 0f : 1f;
        if (Music.isPlaying) {
            musicAlreadyStarted = true;
        }
        if (_pause) {
            Music.Pause();
        } else {
            if (musicAlreadyStarted) {
                Music.Play();
            }
        }
    }
}
