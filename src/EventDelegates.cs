/// <summary>
/// Void delegate types taking zero to five generic arguments, used as handler signatures, e.g.
/// EvtDelegate for the handlers ZoomReminder registers.
/// </summary>
public delegate void EvtDelegate();
public delegate void EvtDelegate<T1>( T1 arg1 );
public delegate void EvtDelegate<T1, T2>( T1 arg1, T2 arg2 );
public delegate void EvtDelegate<T1, T2, T3>( T1 arg1, T2 arg2, T3 arg3 );
public delegate void EvtDelegate<T1, T2, T3, T4>( T1 arg1, T2 arg2, T3 arg3, T4 arg4 );
public delegate void EvtDelegate<T1, T2, T3, T4, T5>( T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5 );
