/*
 * Cycles an object's color through three frame-counted phases: FrameColorActive, then
 * FrameColorInvis, then plain white. It removes itself after Duration seconds, unless Duration is
 * -1.
 */
using UnityEngine;

public class FlashSpriteColor : MonoBehaviour
{
    public int FrameActive = 9;
    public int FrameInvis = 9;
    public int FrameNone = 9;
    /// <summary>
    /// Colors are given in the 0-1 range and converted to 0-255 when applied. The constructor
    /// without alpha gives alpha 1, which is sent as 255.
    /// </summary>
    public Color FrameColorActive = new Color(1.0f, 0.5f, 0.25f);
    public Color FrameColorInvis = new Color(0.5f, 1.0f, 1.0f);
    public float Duration = -1f;

    private float curTime = 0f;
    private int curFrame = 0;
    /// <summary>
    /// State 0 waits FrameActive frames, state 1 waits FrameInvis frames, and state 2 waits
    /// FrameNone frames; each wait ends by applying the next color. With the defaults, a full cycle
    /// lasts 27 frames.
    /// </summary>
    private int state;

    void Start()
    { state = 0; }

    void Update()
    {
        curFrame++;
        if (state == 0)
        {
            //pre-active
            if (curFrame == FrameActive)
            {
                curFrame = 0;
                state = 1;
                GOMacros.SetColor(gameObject, (int)(255f * FrameColorActive.r), (int)(255f * FrameColorActive.g), (int)(255f * FrameColorActive.b), (int)(255f * FrameColorActive.a));
            }
        }
        else if (state == 1)
        {
            //while visible
            if (curFrame == FrameInvis)
            {
                curFrame = 0;
                state = 2;
                GOMacros.SetColor(gameObject, (int)(255f * FrameColorInvis.r), (int)(255f * FrameColorInvis.g), (int)(255f * FrameColorInvis.b), (int)(255f * FrameColorInvis.a));
            }
        }
        else if (state == 2)
        {
            //in-active
            if (curFrame == FrameNone)
            {
                curFrame = 0;
                state = 0;
                GOMacros.SetColor(gameObject, 255, 255, 255, 255);
            }
        }

        if (Duration > -1)
        {
            curTime += Time.deltaTime;
            if (curTime >= Duration)
            {
                // On expiry the object is made visible and reset to white, so it never stays
                // tinted.
                GOMacros.SetVisible(gameObject, true);
                GOMacros.SetColor(gameObject, 255, 255, 255, 255);
                Destroy(this);
            }
        }
    }

    /// <summary>
    /// Restarts the timer, so calling this again extends the flash from the current moment.
    /// </summary>
    public void SetDuration(float f)
    {
        curTime = 0;
        Duration = f;
    }
}
