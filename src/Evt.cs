/// <summary>
/// A static named-event bus whose listener tables live in EvtBase, one table for each delegate
/// shape, because each closed EvtBase&lt;DT&gt; has its own static fields. Evt handles
/// parameterless listeners, and Evt&lt;T1&gt; through Evt&lt;T1..T5&gt; handle listeners with one
/// to five arguments. A dispatch reaches only the listeners registered in the table of the same
/// delegate type. Each Dispatch walks the event name's listeners through Enumerate, so registering
/// or unregistering during a dispatch takes effect only after that dispatch ends.
/// </summary>
public class Evt : EvtBase<EvtDelegate>
{
    public static void Dispatch(string eventName)
    {
        // An unknown event name yields no listeners, so the dispatch does nothing.
        foreach (var del in Enumerate(eventName))
        {
            del();
        }
    }

    // The typed forms called on Evt go to the table of their own delegate shape, as Evt<T...> does.
    public static void Register<T1>(string eventName, EvtDelegate<T1> listener)
    {
        EvtBase<EvtDelegate<T1>>.Register(eventName, listener);
    }

    public static void Unregister<T1>(string eventName, EvtDelegate<T1> listener)
    {
        EvtBase<EvtDelegate<T1>>.Unregister(eventName, listener);
    }

    public static void Register<T1, T2, T3, T4>(string eventName, EvtDelegate<T1, T2, T3, T4> listener)
    {
        EvtBase<EvtDelegate<T1, T2, T3, T4>>.Register(eventName, listener);
    }

    public static void Unregister<T1, T2, T3, T4>(string eventName, EvtDelegate<T1, T2, T3, T4> listener)
    {
        EvtBase<EvtDelegate<T1, T2, T3, T4>>.Unregister(eventName, listener);
    }

    /// <summary>
    /// Forwards to Evt&lt;T1&gt;, whose table is EvtBase&lt;EvtDelegate&lt;T1&gt;&gt;, the same
    /// table that Evt.Register&lt;T1&gt; fills.
    /// </summary>
    public static void Dispatch<T1>(string eventName, T1 arg)
    {
        Evt<T1>.Dispatch(eventName, arg);
    }

    /// <summary>
    /// Reads the EvtBase&lt;EvtDelegate&lt;T1, T2&gt;&gt; table; listeners get into it through the
    /// Register that Evt&lt;T1, T2&gt; inherits.
    /// </summary>
    public static void Dispatch<T1, T2>(string eventName, T1 arg1, T2 arg2)
    {
        Evt<T1, T2>.Dispatch(eventName, arg1, arg2);
    }
}

public class Evt<T1> : EvtBase<EvtDelegate<T1>>
{
    // A listener of type T1 itself (Evt<EvtDelegate>.Register(name, method)) goes to T1's own table.
    public static void Register(string eventName, T1 listener)
    {
        EvtBase<T1>.Register(eventName, listener);
    }

    public static void Unregister(string eventName, T1 listener)
    {
        EvtBase<T1>.Unregister(eventName, listener);
    }

    public static void Dispatch(string eventName, T1 arg)
    {
        foreach (var del in Enumerate(eventName))
        {
            del(arg);
        }
    }
}

public class Evt<T1, T2> : EvtBase<EvtDelegate<T1, T2>>
{
    public static void Dispatch(string eventName, T1 arg1, T2 arg2)
    {
        foreach (var del in Enumerate(eventName))
        {
            del(arg1, arg2);
        }
    }
}

public class Evt<T1, T2, T3> : EvtBase<EvtDelegate<T1, T2, T3>>
{
    public static void Dispatch(string eventName, T1 arg1, T2 arg2, T3 arg3)
    {
        foreach (var del in Enumerate(eventName))
        {
            del(arg1, arg2, arg3);
        }
    }
}

public class Evt<T1, T2, T3, T4> : EvtBase<EvtDelegate<T1, T2, T3, T4>>
{
    public static void Dispatch(string eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        foreach (var del in Enumerate(eventName))
        {
            del(arg1, arg2, arg3, arg4);
        }
    }
}

public class Evt<T1, T2, T3, T4, T5> : EvtBase<EvtDelegate<T1, T2, T3, T4, T5>>
{
    public static void Dispatch(string eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
    {
        foreach (var del in Enumerate(eventName))
        {
            del(arg1, arg2, arg3, arg4, arg5);
        }
    }
}
