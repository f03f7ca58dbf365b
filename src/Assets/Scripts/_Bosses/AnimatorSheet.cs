using UnityEngine;

/// <summary>
/// Animator that drives the sprite through the attached Animator state machine
/// </summary>
public class AnimatorSheet : AnimatorBase
{
    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        base.Start();
        this.SprRenderer = gameObject.GetComponent<SpriteRenderer>();
        this.StateMachine = gameObject.GetComponent<Animator>();
        this.PivotObject = gameObject;
    }

    public override void Resume(bool willResume)
    {
        // Pausing disables the Animator outright, so the state machine holds its current frame
        // until it is enabled again.
        this.StateMachine.enabled = willResume;
    }
}
