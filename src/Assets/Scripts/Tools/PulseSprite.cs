/*
 * Makes an object pulse in size by counting Update calls. After FrameActive frames it tweens to
 * ScaleGrow, and after FrameDeactive more frames it tweens back to ScaleBase, over and over. If
 * Duration is not -1, after that many seconds it cancels the tweens, resets the scale and removes
 * itself.
 */
using UnityEngine;

public class PulseSprite : MonoBehaviour {

    public int FrameActive = 15;
    public int FrameDeactive = 24; 
    bool isGrow;
    public float Duration = -1;
    public Vector3 ScaleBase = new Vector3(1.0f,1.0f,1.0f);
    public Vector3 ScaleGrow = new Vector3(1.25f, 1.25f, 1.25f);

    float curTime = 0;  
    int curFrame = 0;

	void Start () {
        isGrow = true;
    }
	
	void Update ()
    {
        curFrame++;

        if (isGrow)
        {
            // The check is an exact match and curFrame is 1 on the first check, so a frame limit
            // of 0 or less never matches and the pulse stalls.
            if(curFrame == FrameActive)
            {
                curFrame = 0;
                isGrow = false;
                // Tween times assume about 0.016 s per frame. FrameDeactive = 24 gives a 0.384 s
                // grow, which is about as long as the 24-frame wait before the shrink starts.
                LeanTween.scale(gameObject, ScaleGrow, (FrameDeactive * 0.016f));
            }
        }
        else
        {
            if(curFrame == FrameDeactive)
            {
                curFrame = 0;
                isGrow = true;
                LeanTween.scale(gameObject, ScaleBase, (FrameActive * 0.016f));
            }
        }

        if(Duration > -1)
        {
            curTime += Time.deltaTime;
            if(curTime >= Duration)
            {
                LeanTween.cancel(gameObject);
                GOMacros.SetScale(gameObject, ScaleBase.x, ScaleBase.y, ScaleBase.z);
                Destroy(this);
            }
        }
    }

    /// <summary>
    /// Restarts the timer, so the new duration counts from this call.
    /// </summary>
    public void SetDuration(float f)
    {
        curTime = 0;
        Duration = f;
    }
}
