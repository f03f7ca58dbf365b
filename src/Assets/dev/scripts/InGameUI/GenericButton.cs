/*
 * Adds shared button behaviour in Start: each click logs the object name to analytics, pointer
 * down scales it to 1.05 and plays a quiet target sound through an AudioSource it adds, and
 * pointer up scales it back to 1. RemoveTriggers clears every EventTrigger entry, ending the
 * scaling and sound but not the click logging, which lives on the Button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class GenericButton : MonoBehaviour
{
    Button _button;

    EventTrigger _trigger;

    AudioSource _audioSource;

    void Start()
    {
        _button = gameObject.GetComponent<Button>();

        _button.onClick.AddListener(() => 
        {
            AnalyticsManager.Instance.LogButtonEvent(gameObject.name);
        });

        _trigger = gameObject.GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener((eventData) =>
        {
            LeanTween.scale (gameObject, new Vector3 (1.0f, 1.0f, 1.0f), 0.15f);
        });
        _trigger.triggers.Add(entry);

        _audioSource = gameObject.AddComponent<AudioSource>();

        EventTrigger.Entry downEntry = new EventTrigger.Entry();
        downEntry.eventID = EventTriggerType.PointerDown;
        downEntry.callback.AddListener((eventData) =>
        {
            LeanTween.scale (gameObject, new Vector3 (1.05f, 1.05f, 1.05f), 0.15f);
            _audioSource.PlayOneShot(Resources.Load<AudioClip>("Audio/target"), 0.05f);
        });
        _trigger.triggers.Add(downEntry);
    }

    public void RemoveTriggers()
    {
        _trigger.triggers.Clear();
    }

    void Update()
    {

    }
}
