// Stand-in for the Mobile Native Pop Ups plugin's rate-us dialog (Stan's Assets), together with that
// vendor's event system (CEvent, EventDispatcher) which the Ultimate Mobile and Google Mobile Ad
// stand-ins share. No dialog is shown: Start() answers at once with the answer the host chose
// (MobileNativeRateUs.TestAnswer, REMIND by default: the user closes the dialog with "later"),
// dispatching "complete" with that MNDialogResult; RATED also opens the store page, as the plugin does.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void EventHandlerFunction();
public delegate void DataEventHandlerFunction(CEvent e);

public interface IDispatcher
{
    void addEventListener(string eventName, EventHandlerFunction handler);
    void addEventListener(string eventName, DataEventHandlerFunction handler);
    void removeEventListener(string eventName, EventHandlerFunction handler);
    void removeEventListener(string eventName, DataEventHandlerFunction handler);
    void dispatch(string eventName, object data = null);
}

public class CEvent
{
    public readonly string name;
    public readonly object data;
    public readonly IDispatcher dispatcher;
    public CEvent(string name, object data, IDispatcher dispatcher) { this.name = name; this.data = data; this.dispatcher = dispatcher; }
    public object target { get { return dispatcher; } }
}

/// <summary>Listeners by event name; dispatch calls the live ones in the order they were added.</summary>
public class EventDispatcherBase : IDispatcher
{
    readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();
    IDispatcher owner;
    public EventDispatcherBase() { owner = this; }
    internal EventDispatcherBase(IDispatcher owner) { this.owner = owner; }

    List<Delegate> Of(string name)
    {
        List<Delegate> l;
        if (!listeners.TryGetValue(name, out l)) listeners[name] = l = new List<Delegate>();
        return l;
    }
    public void addEventListener(string eventName, EventHandlerFunction handler) { Of(eventName).Add(handler); }
    public void addEventListener(string eventName, DataEventHandlerFunction handler) { Of(eventName).Add(handler); }
    public void removeEventListener(string eventName, EventHandlerFunction handler) { Of(eventName).Remove(handler); }
    public void removeEventListener(string eventName, DataEventHandlerFunction handler) { Of(eventName).Remove(handler); }

    public void dispatch(string eventName, object data = null)
    {
        var list = Of(eventName);
        list.RemoveAll(d => !PluginState.Alive(d));
        var e = new CEvent(eventName, data, owner);
        foreach (var d in list.ToArray())
        {
            if (!list.Contains(d)) continue; // removed by an earlier handler of this dispatch
            if (d is EventHandlerFunction) ((EventHandlerFunction)d)();
            else ((DataEventHandlerFunction)d)(e);
        }
    }
    public void dispatchEvent(string eventName, object data = null) { dispatch(eventName, data); }
}

/// <summary>The same, as a component (base of SA_Singleton).</summary>
public class EventDispatcher : MonoBehaviour, IDispatcher
{
    EventDispatcherBase events;
    EventDispatcherBase Events { get { return events ?? (events = new EventDispatcherBase(this)); } }
    public void addEventListener(string eventName, EventHandlerFunction handler) { Events.addEventListener(eventName, handler); }
    public void addEventListener(string eventName, DataEventHandlerFunction handler) { Events.addEventListener(eventName, handler); }
    public void removeEventListener(string eventName, EventHandlerFunction handler) { Events.removeEventListener(eventName, handler); }
    public void removeEventListener(string eventName, DataEventHandlerFunction handler) { Events.removeEventListener(eventName, handler); }
    public void dispatch(string eventName, object data = null) { Events.dispatch(eventName, data); }
    public void dispatchEvent(string eventName, object data = null) { Events.dispatch(eventName, data); }
}

public enum MNDialogResult { RATED, REMIND, DECLINED }

public class MobileNativeRateUs : EventDispatcherBase
{
    public string title, message, yes, later, no, appleId, url;

    public MobileNativeRateUs(string title, string message) : this(title, message, "Rate", "Later", "No, thanks") { }
    public MobileNativeRateUs(string title, string message, string yes, string later, string no)
    { this.title = title; this.message = message; this.yes = yes; this.later = later; this.no = no; }

    public void SetAppleId(string id) { appleId = id; }
    public void SetAndroidAppUrl(string appUrl) { url = appUrl; }

    /// <summary>Host hook (tests only): the button the user presses; resets with the world.</summary>
    public static MNDialogResult TestAnswer
    {
        get { return PluginState.Get<RateUsState>().answer; }
        set { PluginState.Get<RateUsState>().answer = value; }
    }

    public void Start()
    {
        MNDialogResult answer = TestAnswer;
        Debug.Log("RateUs: \"" + title + "\" " + message + " -> " + answer);
        if (answer == MNDialogResult.RATED)
            Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer
                ? "itms-apps://itunes.apple.com/app/id" + appleId : url);
        dispatch("complete", answer);
    }
}

internal class RateUsState : MonoBehaviour { public MNDialogResult answer = MNDialogResult.REMIND; }
