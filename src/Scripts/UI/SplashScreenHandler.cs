/*
 * Runs a timed splash sequence. The "Gaming" logo fades in and out over the background, then a
 * fullscreen movie plays. Afterwards the background returns and the version text is tinted.
 * Finally the game mode is set to endless and MainMenu loads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashScreenHandler : MonoBehaviour
{
    void Awake()
    {
    }

    void Start()
    {
        StartCoroutine(startSplash());
        // The analytics event is logged every time this Start runs.
        AnalyticsManager.Instance.LogFTUEGeneric("First Open");
    }

    private IEnumerator startSplash()
    {
        GameObject bg = gameObject.transform.Find("Background").gameObject;
        GameObject version = gameObject.transform.Find("Version").gameObject;
        GameObject gaming = gameObject.transform.Find("Gaming").gameObject;

        // About 1.1 s passes before the movie: a 0.1 s wait, the logo held for 0.8 s, then a 0.2 s
        // fade.
        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(gaming.GetComponent<RectTransform>(), 1f, 0.2f);
        LeanTween.alpha(bg.GetComponent<RectTransform>(), 0f, 0.1f);
        yield return new WaitForSeconds(0.8f);
        LeanTween.alpha(gaming.GetComponent<RectTransform>(), 0f, 0.2f);
        LeanTween.alpha(bg.GetComponent<RectTransform>(), 0f, 0.2f);
        yield return new WaitForSeconds(0.2f);

        // On handheld platforms Unity pauses while the movie plays, so the steps below run after
        // it ends.
        Handheld.PlayFullScreenMovie("splash_video.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        yield return new WaitForEndOfFrame();

        // Two end-of-frame waits let frames render after the movie before the background fades
        // back in.
        yield return new WaitForEndOfFrame();
        LeanTween.alpha(bg.GetComponent<RectTransform>(), 1f, 0.1f);
        // The text colour is RGB 98, 45, 177 scaled to 0..1.
        LeanTween.textColor(version.GetComponent<RectTransform>(), new Color(98f/255f,45f/255f,177f/255f), 0.1f);
        
        yield return new WaitForSeconds(0.1f);
        // The mode is set before MainMenu loads, and the load follows 0.1 s later.
        GameManager.Instance.Mode = GameMode.ENDLESS;
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene("MainMenu");
    }
}
