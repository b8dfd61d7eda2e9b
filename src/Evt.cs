/// <summary>
/// Dispatchers for zero to five arguments. Each arity has its own listener table, so a name
/// registered with one type is not reached by another.
/// </summary>
public class Evt : EvtBase<EvtDelegate>
{
    public static void Dispatch(string eventName)
    {
        foreach (var del in Enumerate(eventName))
        {
            del();
        }
    }
}

public class Evt<T1> : EvtBase<EvtDelegate<T1>>
{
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
