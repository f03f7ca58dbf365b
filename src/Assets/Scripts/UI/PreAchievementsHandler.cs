/*
 * Shows and hides the PreAchievements panel inside the shared CanvasTransition popup root that the
 * power-up screen also uses. Opening hides the sibling panels and grows the panel from zero scale
 * over 0.15 seconds without pausing the game. Closing resumes game time at once, and it hides the
 * panel and root only after the shrink tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreAchievementsHandler : MonoBehaviour
{
    private GameObject _popup;
    private GamePauseHandler _pauseHandler;

    void Start()
    {
        // These lookups are by name in Start, so both canvases must be active at that point.
        _popup = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
    }

    void Update()
    {
        
    }

    public void OpenPopup()
    {
        _popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
        _popup.transform.Find("PausePopup").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup").gameObject.SetActive(false);
        _popup.transform.Find("PreAchievements").gameObject.SetActive(true);

        _popup.SetActive(true);
        GOMacros.SetScale(_popup.transform.Find("PreAchievements").gameObject, 0f, 0f, 0f);
        LeanTween.scale(_popup.transform.Find("PreAchievements").gameObject, new Vector3(1f, 1f, 1f), 0.15f);
    }

    public void ClosePopup()
    {
        _pauseHandler.PauseGameTime(false);
        LeanTween.scale(_popup.transform.Find("PreAchievements").gameObject, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() =>
            {
                _popup.transform.Find("PreAchievements").gameObject.SetActive(false);
                _popup.SetActive(false);
            });
    }
}
