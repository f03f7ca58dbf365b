// Stands in for the Google Analytics Unity plugin (GoogleAnalyticsV4 and its hit builders): nothing is sent; the hits are kept.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>
    /// The lists hold the builder objects themselves, so setting a field on a builder after logging
    /// it also changes the hit kept here.
    /// </summary>
    public readonly List<string> Screens = new List<string>();
    public readonly List<EventHitBuilder> Events = new List<EventHitBuilder>();
    public readonly List<TimingHitBuilder> Timings = new List<TimingHitBuilder>();

    public void LogScreen(string title) { Screens.Add(title); }
    public void LogEvent(EventHitBuilder builder) { Events.Add(builder); }
    public void LogTiming(TimingHitBuilder builder) { Timings.Add(builder); }
}

public class EventHitBuilder
{
    string _category = "", _action = "", _label = "";
    long _value;

    public EventHitBuilder SetEventCategory(string eventCategory) { _category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { _action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { _label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { _value = eventValue; return this; }
    public string GetEventCategory() { return _category; }
    public string GetEventAction() { return _action; }
    public string GetEventLabel() { return _label; }
    public long GetEventValue() { return _value; }
}

public class TimingHitBuilder
{
    string _category = "", _name = "";
    long _interval;

    public TimingHitBuilder SetTimingCategory(string timingCategory) { _category = timingCategory; return this; }
    public TimingHitBuilder SetTimingInterval(long timingInterval) { _interval = timingInterval; return this; }
    public TimingHitBuilder SetTimingName(string timingName) { _name = timingName; return this; }
    public string GetTimingCategory() { return _category; }
    public long GetTimingInterval() { return _interval; }
    public string GetTimingName() { return _name; }
}
