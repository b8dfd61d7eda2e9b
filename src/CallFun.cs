/// <summary>
/// Callback that takes one string argument named index and returns nothing.
/// </summary>
public delegate void callFun( string index );
