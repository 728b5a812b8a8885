/*
 * Plays the opening scene. Start fades the Dark1 overlay's shader _Value from -1 up to 1 in two
 * one-second steps, then runs a timed exchange between the sword and hero balloons. StartFight
 * stops that sequence, pushes both dark overlays further and slides the sword balloon up. It
 * finally deactivates the intro's own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Intro : MonoBehaviour {

    public GameObject HeroBallon;
    public GameObject SwordBallon;
    public Text HeroText;
    public Text SwordText;

    IEnumerator Start() {
		MeshRenderer dark1Renderer = transform.FindChild("Dark1").GetComponent<MeshRenderer>();
		dark1Renderer.material.SetFloat("_Value", -1f);
        HeroBallon.SetActive(false);
        SwordBallon.SetActive(false);
		yield return new WaitForSeconds(1f);
		
		// Ramps _Value from -1 to 0 over one second; the second loop continues from 0 to 1.
		float startTime = Time.time;
		while (startTime > Time.time - 1f) {
			dark1Renderer.material.SetFloat("_Value", -1f + (Time.time - startTime)/1f);
			yield return null;
		}
		
        yield return new WaitForSeconds(2f);
		startTime = Time.time;
		while (startTime > Time.time - 1f) {
			dark1Renderer.material.SetFloat("_Value", (Time.time - startTime)/1f);
			yield return null;
		}

		yield return new WaitForSeconds(.5f);

        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "Wake up hero, they are coming";

        yield return new WaitForSeconds(4f);

        HeroBallon.SetActive(true);
        SwordBallon.SetActive(false);
        HeroText.text = "";
        yield return new WaitForSeconds(.5f);
        HeroText.text = ".";
        yield return new WaitForSeconds(.5f);
        HeroText.text = "..";
        yield return new WaitForSeconds(.5f);
        HeroText.text = "...";

        yield return new WaitForSeconds(1.5f);

        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "Oh no, I have to protect him";

        yield return new WaitForSeconds(4f);
        SwordText.text = "Hey you!";

        yield return new WaitForSeconds(4f);
        SwordText.text = "Yes, you! Take me and protect the knight!";
	}
	
	public IEnumerator StartFight() {
		MeshRenderer dark1Renderer = transform.FindChild("Dark1").GetComponent<MeshRenderer>();
		MeshRenderer dark2Renderer = transform.FindChild("Dark2").GetComponent<MeshRenderer>();
		// Any unfinished intro dialog ends here; StartFight sets Dark1 from 1 itself rather than
		// relying on the value Start reached.
		StopCoroutine("Start");
        HeroBallon.SetActive(false);
        SwordBallon.SetActive(true);
        SwordText.text = "Swing me as fast as you can";

		float startTime = Time.time;
		// Both values rise by 2 in 0.8 seconds, dividing by 0.4: Dark1 goes from 1 to 3 and Dark2
		// from 0.5 to 2.5.
		while (startTime > Time.time - 0.8f) {
			dark1Renderer.material.SetFloat("_Value", 1f + (Time.time - startTime)/0.4f);
			dark2Renderer.material.SetFloat("_Value", 0.5f + (Time.time - startTime)/0.4f);
			yield return null;
		}

        yield return new WaitForSeconds(1f);

        RectTransform swordRectTransform = SwordBallon.GetComponent<RectTransform>();
        Vector2 startPos = swordRectTransform.anchoredPosition;
        Vector2 targetPos = new Vector2(0, 300);
        startTime = Time.time;
        while (startTime > Time.time - 1f) {
            float k = (Time.time - startTime)/1f;
            swordRectTransform.anchoredPosition = Vector2.Lerp(startPos, targetPos, k);
            yield return null;
        }
        // The last loop frame can end with k just below 1, so the position is snapped onto the
        // target.
        swordRectTransform.anchoredPosition = targetPos;

        yield return new WaitForSeconds(3f);
        
        SwordBallon.SetActive(false);
        // Deactivating this GameObject also stops its running coroutines, this one included.
        gameObject.SetActive(false);
    }
}
