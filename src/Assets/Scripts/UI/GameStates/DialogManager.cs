/*
 * Lazily created singleton that instantiates dialog prefabs and queues them. The first dialog
 * shows at once and pauses game time through the GamePauseHandler on CanvasUI; later ones are
 * added inactive. Unload, called by DialogBoxHandler when a box closes, removes it, activates the
 * oldest remaining dialog and unpauses once the queue is empty. Destroy drops the static instance
 * so the next access builds a new, empty one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DialogManager
{
    private static DialogManager _instance;

    public List<GameObject> DialogStack;

    private GamePauseHandler _pauseHandler = null;

    public DialogManager()
    {
        Trace.Log("NEW DIALOG MANAGER");
    }
    public static DialogManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DialogManager();
                _instance.init();
            }

            return _instance;
        }
    }

    public void Destroy()
    {
        _instance = null;
        return;
    }

    public void init()
    {
        DialogStack = new List<GameObject>();
    }

    public DialogBoxHandler CreateDialog(GameObject parent, string portrait, string message)
    {
        if (GameObject.Find("CanvasUI"))
        {
            // Looked up on every call; Unload uses whichever handler was found last, and scenes
            // without CanvasUI are never paused.
            _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        }
        else
        {
            _pauseHandler = null;
        }

        GameObject newDialog = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Dialog/Dialog"));

        GameObject portraitObject = newDialog.transform.Find("Box").Find("Avatar").gameObject;
        GameObject textObject = newDialog.transform.Find("Box").Find("Text").gameObject;

        portraitObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(portrait);
        // Text is set before the box's Start runs, because DialogBoxHandler.Start paginates
        // whatever the Text component holds.
        textObject.GetComponent<Text>().text = message;

        newDialog.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        newDialog.transform.SetParent(parent.transform, false);

        if (DialogStack.Count == 0)
        {
            DialogStack.Add(newDialog);
            if (_pauseHandler != null)
            {
                _pauseHandler.PauseGameTime(true);
            }
        }
        else
        {
            // Queued dialogs stay inactive, so their Start and pagination run only when Unload
            // activates them.
            DialogStack.Add(newDialog);
            newDialog.SetActive(false);
        }

        return newDialog.GetComponent<DialogBoxHandler>();
    }

    public void Unload(GameObject dialog)
    {
        if (DialogStack.Contains(dialog))
        {
            DialogStack.Remove(dialog);

            if (DialogStack.Count > 0)
            {
                // Index 0 is the oldest remaining entry, so dialogs appear in creation order.
                DialogStack[0].SetActive(true);
            }
            else
            {
                if (_pauseHandler != null)
                {
                    _pauseHandler.PauseGameTime(false);
                }
            }
        }
    }
}
