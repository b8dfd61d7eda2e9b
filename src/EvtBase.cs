/*
 * Keeps, for one delegate type DT, a static map from event name to its listeners, and defers
 * changes made while any dispatch of that type is running. Enumerate raises a counter for the
 * whole walk, and Register and Unregister queue their pairs while the counter is above zero. When
 * the counter drops back to zero, its setter replays the queues, removals first and then
 * additions.
 */
using System.Collections.Generic;

public class EvtBase<DT>
{
    private class EventPair
    {
        public string eventName;
        public DT listener;
    }

    private static Dictionary<string, List<DT>> listeners = new Dictionary<string, List<DT>>();

    private static List<EventPair> toRegister = new List<EventPair>();
    private static List<EventPair> toUnregister = new List<EventPair>();

    /// <summary>
    /// Nesting depth of the active Enumerate walks for this DT; a dispatch raised from inside a
    /// listener nests, and changes stay deferred until the outermost walk ends.
    /// </summary>
    private static int _duringEnumerate = 0;

    private static int duringEnumerate
    {
        get { return _duringEnumerate; }
        set
        {
            _duringEnumerate = value;
            if (_duringEnumerate == 0)
            {
                // Because removals replay before additions, a listener both added and removed
                // during one dispatch ends up registered.
                foreach (var e in toUnregister)
                {
                    Unregister(e.eventName, e.listener);
                }
                toUnregister.Clear();

                foreach (var e in toRegister)
                {
                    Register(e.eventName, e.listener);
                }
                toRegister.Clear();
            }
        }
    }

    public static void Register(string eventName, DT listener)
    {
        if (_duringEnumerate > 0)
        {
            var pair = new EventPair();
            pair.eventName = eventName;
            pair.listener = listener;
            toRegister.Add(pair);
            return;
        }

        List<DT> list;
        if (!listeners.TryGetValue(eventName, out list))
        {
            list = new List<DT>();
            listeners.Add(eventName, list);
        }
        // Duplicates are allowed, so the same listener added twice runs twice per dispatch.
        list.Add(listener);
    }

    public static void Unregister(string eventName, DT listener)
    {
        if (_duringEnumerate > 0)
        {
            var pair = new EventPair();
            pair.eventName = eventName;
            pair.listener = listener;
            toUnregister.Add(pair);
            return;
        }

        List<DT> list;
        if (listeners.TryGetValue(eventName, out list))
        {
            // List.Remove drops only the first matching entry; an unknown name or listener is
            // ignored.
            list.Remove(listener);
        }
    }

    /// <summary>
    /// The counter goes back down when the caller finishes or disposes the sequence, including
    /// when it stops early or a listener throws.
    /// </summary>
    protected static IEnumerable<DT> Enumerate(string eventName)
    {
        // The iterator body runs lazily, so the counter rises only when the caller starts
        // iterating, not when Enumerate is called.
        ++duringEnumerate;
        try
        {
            List<DT> list;
            if (listeners.TryGetValue(eventName, out list))
            {
                // Walking backwards calls the most recently registered listener first.
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    yield return list[i];
                }
            }
        }
        finally
        {
            --duringEnumerate;
        }
    }
}
