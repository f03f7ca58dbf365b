/*
 * Finishes the change from loading to play. StartGame caches the pause handler, tells GameManager
 * the scene has started and runs a coroutine. One second later the coroutine sets GameStarted in
 * the Tutorial scene, pauses game time and starts the loading transition. After another 0.2 s it
 * resumes game time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreloaderFinished : MonoBehaviour {

    GamePauseHandler _pauseHandler;

   
	void Start () {
        
    }
	
	void Update () {
	
	}

    public void StartGame()
    {
        // StartGame must run before the coroutine, because the coroutine uses the handler cached
        // here.
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        GameManager.Instance.OnSceneStart();
        StartCoroutine(transition());
    }

    IEnumerator transition()
    {
        yield return new WaitForSeconds(1);

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial")
        {
            // In other scenes GameStarted stays false, as PreloadManager left it.
            GameManager.Instance.GameStarted = true;
        }

        _pauseHandler.PauseGameTime(true);
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(true);
        yield return new WaitForSeconds(0.2f);

        GameManager.Instance.ShowAchievements = false;

        if(GameManager.Instance.ShowAchievements && GameObject.Find("CanvasUI").GetComponent<PreAchievementsHandler>() != null)
        {
            GameObject.Find("CanvasUI").GetComponent<PreAchievementsHandler>().OpenPopup();
        }
        else
        {
            _pauseHandler.PauseGameTime(false);
        }

        GameManager.Instance.ShowAchievements = false;
    }

}
