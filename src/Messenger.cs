/*
 * Routes named events to listeners through static tables. Messenger, Messenger<T> and Messenger<T,
 * U> each forward to the MessengerTable for their own callback type, which keeps one multicast
 * delegate per event name. Adding combines a listener into that delegate, removing takes it out,
 * and invoking calls the stored delegate if there is one.
 */
using System;
using System.Collections.Generic;

/// <summary>Listeners by event name, one table per callback type</summary>
internal static class MessengerTable<D> where D : Delegate
{
    /// <summary>
    /// Each closed delegate type gets its own static dictionary, so one name used with Callback and
    /// with Callback&lt;int&gt; means two separate events.
    /// </summary>
    private static readonly Dictionary<string, D> s_Listeners = new Dictionary<string, D>();

    public static D Get(string eventName) => s_Listeners.TryGetValue(eventName, out D listeners) ? listeners : null;

    /// <summary>
    /// Combining with a missing entry just returns the listener, and a listener added twice runs
    /// twice.
    /// </summary>
    public static void Add(string eventName, D listener) => s_Listeners[eventName] = (D)Delegate.Combine(Get(eventName), listener);

    /// <summary>
    /// Delegate.Remove takes out the last occurrence of the listener. Removing the last one stores
    /// null, which Get returns just as for a missing name.
    /// </summary>
    public static void Remove(string eventName, D listener) => s_Listeners[eventName] = (D)Delegate.Remove(Get(eventName), listener);
}

/// <summary>Named events without arguments; invoking an event nobody listens to does nothing</summary>
public static class Messenger
{
    public static void AddListener(string eventName, Callback listener) => MessengerTable<Callback>.Add(eventName, listener);

    public static void RemoveListener(string eventName, Callback listener) => MessengerTable<Callback>.Remove(eventName, listener);

    /// <summary>
    /// Listeners run in the order they were added, and an exception from one stops the rest.
    /// </summary>
    public static void Invoke(string eventName) => MessengerTable<Callback>.Get(eventName)?.Invoke();
}

/// <summary>Named events with one argument</summary>
public static class Messenger<T>
{
    public static void AddListener(string eventName, Callback<T> listener) => MessengerTable<Callback<T>>.Add(eventName, listener);

    public static void RemoveListener(string eventName, Callback<T> listener) => MessengerTable<Callback<T>>.Remove(eventName, listener);

    public static void Invoke(string eventName, T arg1) => MessengerTable<Callback<T>>.Get(eventName)?.Invoke(arg1);
}

/// <summary>Named events with two arguments</summary>
public static class Messenger<T, U>
{
    public static void AddListener(string eventName, Callback<T, U> listener) => MessengerTable<Callback<T, U>>.Add(eventName, listener);

    public static void RemoveListener(string eventName, Callback<T, U> listener) => MessengerTable<Callback<T, U>>.Remove(eventName, listener);

    public static void Invoke(string eventName, T arg1, U arg2) => MessengerTable<Callback<T, U>>.Get(eventName)?.Invoke(arg1, arg2);
}
