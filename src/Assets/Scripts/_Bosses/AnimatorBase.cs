using UnityEngine;

/// <summary>
/// Base of the unit animators: plays named states, pauses them and flashes the sprite on hits
/// </summary>
public class AnimatorBase : MonoBehaviour
{
    [HideInInspector]
    public SpriteRenderer SprRenderer;
    [HideInInspector]
    public Animator StateMachine;
    [HideInInspector]
    public GameObject PivotObject;

    private string _currentState;
    private Color _baseColor;
    private LTDescr _flashTween;

    protected void Awake()
    {
        _currentState = "";
        _flashTween = null;
    }

    protected void Start()
    {}

    public void Play(string name)
    {
        _currentState = name;
        if (StateMachine != null)
        {
            StateMachine.Play(name);
        }
    }

    public bool IsCurrentStateName(string name)
    {
        return _currentState == name;
    }

    public virtual void Resume(bool willResume)
    {
        if (StateMachine != null)
        {
            StateMachine.enabled = willResume;
        }
    }

    /// <summary>
    /// Tints the sprite, then restores its colour after the duration
    /// </summary>
    public void HitFlash(Color color, float duration)
    {
        if (SprRenderer == null)
        {
            return;
        }

        if (_flashTween == null)
        {
            _baseColor = SprRenderer.color;
        }
        else
        {
            LeanTween.cancel(_flashTween.id, false);
        }

        SprRenderer.color = color;
        _flashTween = LeanTween.delayedCall(gameObject, duration, () =>
        {
            SprRenderer.color = _baseColor;
            _flashTween = null;
        });
    }
}
