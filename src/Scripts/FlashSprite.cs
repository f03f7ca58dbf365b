/*
 * Blinks an object by toggling its visibility every few frames, six frames shown and six hidden by
 * default. It removes itself after Duration seconds, unless Duration is -1.
 */
using UnityEngine;

public class FlashSprite : MonoBehaviour
{
    public int FrameActive = 6;
    public int FrameInvis = 6;
    public float Duration = -1f;

    private bool isVisible;
    private float curTime = 0f;
    private int curFrame = 0;

    void Start()
    { isVisible = true; }

    void Update()
    {
        // The counter is incremented before it is compared, so each phase lasts exactly its frame
        // count, which must be at least 1.
        curFrame++;
        if (isVisible)
        {
            if (curFrame == FrameActive)
            {
                curFrame = 0;
                isVisible = false;
                GOMacros.SetVisible(gameObject, false);
            }
        }
        else
        {
            if (curFrame == FrameInvis)
            {
                curFrame = 0;
                isVisible = true;
                GOMacros.SetVisible(gameObject, true);
            }
        }

        if (Duration > -1)
        {
            curTime += Time.deltaTime;
            if(curTime >= Duration)
            {
                // Visibility is restored before removal so the object is never left hidden.
                GOMacros.SetVisible(gameObject, true);
                Destroy(this);
            }
        }
    }

    public void SetDuration(float f)
    {
        curTime = 0;
        Duration = f;
    }
}
