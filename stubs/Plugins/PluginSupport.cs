// Shared by the plugin stand-ins in this folder (not a plugin itself): their state lives on a hidden
// persistent object, so it lasts across scene loads and starts fresh when the host resets the world;
// and callbacks whose target is a destroyed Unity object are skipped, so handlers of scripts from an
// earlier scene do not run again.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

internal static class PluginState
{
    static readonly Dictionary<Type, MonoBehaviour> states = new Dictionary<Type, MonoBehaviour>();

    /// <summary>The state component of one plugin, on an object named "~" + its type name.</summary>
    public static T Get<T>() where T : MonoBehaviour
    {
        MonoBehaviour s;
        states.TryGetValue(typeof(T), out s);
        if (Gone(s))
        {
            var go = new GameObject("~" + typeof(T).Name);
            Object.DontDestroyOnLoad(go);
            s = go.AddComponent<T>();
            states[typeof(T)] = s;
        }
        return (T)s;
    }

    /// <summary>The state component of one plugin if it exists now, else null.</summary>
    public static T Find<T>() where T : MonoBehaviour
    {
        MonoBehaviour s;
        states.TryGetValue(typeof(T), out s);
        return Gone(s) ? null : (T)s;
    }

    /// <summary>False when the delegate's target is a destroyed Unity object.</summary>
    public static bool Alive(Delegate d)
    {
        var o = d.Target as Object;
        return ReferenceEquals(o, null) || !Gone(o);
    }

    /// <summary>Destroyed: the object, or the game object a component was on (a world reset
    /// destroys whole game objects).</summary>
    public static bool Gone(Object o)
    {
        var c = o as Component;
        return o == null || (!ReferenceEquals(c, null) && c.gameObject == null);
    }

    /// <summary>The live handlers of a multicast delegate, in subscription order.</summary>
    public static IEnumerable<T> Live<T>(T d) where T : class
    {
        var del = d as Delegate;
        if (del == null) yield break;
        foreach (var h in del.GetInvocationList()) if (Alive(h)) yield return (T)(object)h;
    }
}
