/*
 * Ties a UI Dropdown to the language setting held by LocalizableText. Start selects the entry for
 * the current language, and DoChangeLanguage stores the picked entry and reloads the active scene.
 * Update and OnDestroy tidy up the list and blocker objects that Unity's Dropdown creates while it
 * is open.
 */
using UnityEngine;

public class LanguageListHandler : MonoBehaviour
{
    bool _initialized = false;
    // Use this for initialization
    void Start()
    {
        _initialized = false;
        gameObject.GetComponent<UnityEngine.UI.Dropdown>().value =
            (LocalizableText.Languages.IndexOf(LocalizableText.getCurrentLanguage()));
        _initialized = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (gameObject.transform.FindChild("Dropdown List") && 
            gameObject.transform.FindChild("Dropdown List").GetComponent<UnityEngine.Canvas>())
        {
            gameObject.transform.FindChild("Dropdown List").GetComponent<UnityEngine.Canvas>().overrideSorting = false;
        }
    }

    public void DoChangeLanguage()
    {
        // Does nothing until Start has finished, so the value Start assigns to the dropdown can
        // never store a language or reload the scene.
        if(!_initialized)
        {
            return;
        }
        LocalizableText.setCurrentLanguage(LocalizableText.Languages[gameObject.GetComponent<UnityEngine.UI.Dropdown>().value]);
        // Reloading the scene runs LocalizableText.Start again on every text, so each one reads
        // the new language.
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    void OnDestroy()
    {
        UnityEngine.Canvas[] tempArray = gameObject.GetComponentsInParent<UnityEngine.Canvas>();
        foreach (UnityEngine.Canvas temp in tempArray)
        {
            if (temp.isRootCanvas)
            {
                if (temp.transform.Find("Blocker") != null)
                {
                    Object.Destroy(temp.transform.Find("Blocker").gameObject);
                }
            }
        }
    }
}
