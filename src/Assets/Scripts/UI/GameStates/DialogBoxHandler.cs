/*
 * Shows one dialog box made by DialogManager. Start splits the message already in the Text
 * component into pages, shows the first, scales the box in and starts the arrow bobbing.
 * AdvanceText steps through the pages and, past the last, ClosePopup shrinks the box, runs the
 * AddCallback action, unregisters from DialogManager and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class DialogBoxHandler : MonoBehaviour
{
    private GameObject _textObject = null;
    private GameObject _box = null;
    private System.Action _callback = null;
    private List<string> _allText;
    private int _currentText = 0;

	private void Awake ()
	{
	
	}
	
	private void Start ()
	{
        _box = gameObject.transform.Find("Box").gameObject;
        _allText = new List<string>();

        _textObject = _box.transform.Find("Text").gameObject;
        // Pages hold up to 3 lines of roughly 35 characters; the message needs at least one
        // non-space word, since page 0 is read right away.
        splitText(35, 3);
        _textObject.GetComponent<Text>().text = _allText[0];

        OpenPopup();

        GameObject arrow = gameObject.transform.Find("Box").Find("Arrow").gameObject;

        // Both actions are declared before being assigned so each lambda can capture the other;
        // closures capture the variables, so up sees the later down, giving an endless 0.5 s bob
        // between y 30 and 35.
        System.Action up = () => { };
        System.Action down = () => { };

        up = () => { LeanTween.move(arrow.GetComponent<RectTransform>(), new Vector3(-35.0f, 30.0f, 0.0f), 0.5f).setEase(LeanTweenType.easeInSine).setOnComplete(down); };
        down = () => { LeanTween.move(arrow.GetComponent<RectTransform>(), new Vector3(-35.0f, 35.0f, 0.0f), 0.5f).setEase(LeanTweenType.easeInSine).setOnComplete(up); };

        up();
	}

    public void AddCallback(System.Action cb)
    {
        _callback = cb;
    }
	
	private void Update ()
	{
	
	}

    private void splitText(int chars, int lines)
    {
        int charLimit = chars;
        int linesLimit = lines;

        List<string> words = new List<string>(_textObject.GetComponent<Text>().text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
        List<string> brokenLines = new List<string>();

        string currentString = "";

        while(words.Count > 0)
        {
            currentString = "";

            // A word joins the line when the line is empty or the total stays under the limit, so
            // an overlong word still gets its own line and the loop always advances. Each word is
            // prefixed with a space, e.g. hello then world gives " hello world", length 12.
            while (words.Count > 0 && (currentString.Length == 0 || currentString.Length + words[0].Length < charLimit))
            {
                currentString += " " + words[0];
                words.RemoveAt(0);
            }
    
            brokenLines.Add(currentString);

            // Every third line closes a page, joined with newlines.
            if(brokenLines.Count == linesLimit)
            {
                currentString = "";

                for(int i = 0; i < linesLimit; ++i)
                {
                    currentString += brokenLines[i];
                    if (i < linesLimit - 1) currentString += "\n";
                }

                brokenLines.Clear();
                brokenLines.TrimExcess();

                Trace.Log(currentString);

                _allText.Add(currentString);
            }
        }

        // Leftover lines, fewer than three, form the last page.
        if(brokenLines.Count > 0)
        {
            currentString = "";

            for (int i = 0; i < brokenLines.Count; ++i)
            {
                currentString += brokenLines[i];
                if (i < linesLimit - 1) currentString += "\n";
            }

            brokenLines.Clear();
            brokenLines.TrimExcess();

            _allText.Add(currentString);
        }

        _currentText = 0;
    }

    public void OpenPopup()
    {
        GOMacros.SetScale(_box, 0.0f, 0.0f, 0.0f);
        LeanTween.scale(_box, new Vector3(1.0f, 1.0f, 1.0f), 0.15f);
    }

    public void ClosePopup()
    {
        LeanTween.scale(_box, new Vector3(0.0f, 0.0f, 0.0f), 0.15f).setOnComplete(
        () =>
        {
            if (_callback != null)
            {
                _callback();
            }

            // Unload runs before Destroy so DialogManager can activate the next queued dialog or
            // unpause the game.
            DialogManager.Instance.Unload(gameObject);
            Destroy(gameObject);
        });
    }

    public void AdvanceText()
    {
        ++_currentText;

        if(_currentText < _allText.Count)
        {
            _textObject.GetComponent<Text>().text = _allText[_currentText];
        }
        else
        {
            ClosePopup();
        }
    }
}
