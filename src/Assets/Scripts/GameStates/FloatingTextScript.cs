/*
 * Shows a TextMesh label that Initialize reparents, fills in, fades to full alpha over 0.4 s and
 * lifts 2 units in 0.5 s. Update then counts Duration seconds, after which endAnimation drops it 1
 * unit, fades it out and destroys it 0.5 s later.
 */
using UnityEngine;

public class FloatingTextScript : MonoBehaviour
{
    /// <summary>
    /// A value of -1 means no countdown is running, so Update does nothing until Initialize sets a
    /// duration.
    /// </summary>
    public float Duration = -1.0f;

    private float _currentTime = 0.0f;

    void Awake()
    {
    }

    public void Initialize(GameObject newParent, string newText, float dur)
    {
        if (gameObject == null)
        {
            return;
        }

        gameObject.transform.parent = newParent.transform;
        gameObject.transform.localPosition = gameObject.transform.localPosition;

        gameObject.GetComponent<TextMesh>().text = newText;
        Duration = dur;

        LeanTween.alpha(gameObject, 1.0f, 0.4f);
        LeanTween.moveLocal(gameObject, gameObject.transform.localPosition + new Vector3(0.0f, 2.0f, 0.0f), 0.5f).setEase(LeanTweenType.easeOutCubic);
    }

    // Use this for initialization
    void Start()
    {
        GOMacros.SetColor(gameObject, 255, 255, 255, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (Duration != -1.0f)
        {
            _currentTime += Time.deltaTime;

            if (_currentTime >= Duration)
            {
                // Reset to -1 before ending so endAnimation runs only once per countdown.
                Duration = -1.0f;
                endAnimation();
            }
        }
    }

    void endAnimation()
    {
        LeanTween.move(gameObject, gameObject.transform.position + new Vector3(0.0f, -1.0f, 0.0f), 0.4f);
        LeanTween.alpha(gameObject, 0.0f, 0.4f);

        Destroy(gameObject, 0.5f);
    }
}
