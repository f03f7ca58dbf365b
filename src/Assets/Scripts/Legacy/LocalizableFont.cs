using UnityEngine;
using UnityEngine.UI;

public class LocalizableFont : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Uses the language cached by LocalizableText.initJSON; until that runs, English is
        // assumed and the font is left as it is.
        LocalizableText.localizeFont(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
