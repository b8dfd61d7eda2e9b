/*
 * Provides reflection helpers that read, write and call members by name, and string helpers that
 * split camelCase words. It also has rate-limiting wrappers that run an action at most once per
 * interval, once per calendar day or once per aligned time slot. These wrappers keep one timestamp
 * per key through GetTimeStamp and act only once its clock is synced; if registerEvent is set
 * while the clock is unsynced, they hook a one-shot retry on the timeStampSync event. A key with
 * no saved timestamp reads as default(DateTime), which marks first use.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Collections;
using UnityEngine;

public static class SystemExtensions 
{
    /// <summary>
    /// Looks for a public field first, then a public property; if the field exists but holds a
    /// value that is not a T, the property of the same name is still tried, and a miss on both
    /// returns default(T).
    /// </summary>
    public static T GetValue<T>(this object obj, string propertyName)
    {
        Type type = obj.GetType();

        FieldInfo field = type.GetField(propertyName);
        if (field != null)
        {
            object value = field.GetValue(obj);
            if (value is T) return (T)value;
        }

        PropertyInfo property = type.GetProperty(propertyName);

        if (property != null)
        {
            object value = property.GetValue(obj, null);
            if (value is T) return (T)value;
        }

        return default(T);
    }

    /// <summary>
    /// The field wins when both a field and a property have the name; if neither exists, the call
    /// does nothing.
    /// </summary>
    public static void SetValue<T>(this object obj, string propertyName, T value)
    {
        Type type = obj.GetType();

        FieldInfo field = type.GetField(propertyName);
        if (field != null)
        {
            field.SetValue(obj, value);
            return;
        }

        PropertyInfo property = type.GetProperty(propertyName);

        if (property != null)
        {
            property.SetValue(obj, value, null);
            return;
        }
    }

    public static void Invoke(this object obj, string methodName, params object[] list)
    {
        // Only non-public instance methods are searched, so a public method with that name is not
        // found and nothing happens.
        MethodInfo method = obj.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);

        if (method != null)
            method.Invoke(obj, new ArrayList(list).ToArray());
    }

    public static string ToSentenceCase(this string str)
    {
        if (str.Length == 0)
        {
            return str;
        }
        
        char[] a = str.ToCharArray();
        a[0] = char.ToUpper(str[0]);
        str = new string(a);
        
        // Each lowercase-uppercase pair gets a space and its capital lowered: helloWorldFoo
        // becomes HelloWorldFoo, then Hello world foo.
        return Regex.Replace(str, "[a-z][A-Z]", m => m.Value[0] + " " + char.ToLower(m.Value[1]));
    }

    public static string ToTitleCase(this string str)
    {
        if (str.Length == 0)
        {
            return str;
        }

        char[] a = str.ToCharArray();
        a[0] = char.ToUpper(str[0]);
        str = new string(a);

        // The same split but the capitals are kept, so helloWorldFoo becomes Hello World Foo; only
        // ASCII letter pairs match, so digits are not split off.
        return Regex.Replace(str, "[a-z][A-Z]", m => m.Value[0] + " " + m.Value[1]);
    }

    /// <summary>
    /// Only tests the interval and saves nothing, so it keeps returning true until something else
    /// updates the key's timestamp; with oftenThan of one hour, a stamp saved exactly an hour ago
    /// gives CompareTo 0 and so returns true.
    /// </summary>
    public static bool CheckIfCanInvokeNoMoreOftenThan(string key, TimeSpan oftenThan, bool invokeFirstTime = true)
    {
        if (!GetTimeStamp.instance.IsSync)
        {    
            return false;
        }
        
        DateTime cachedTimestamp = GetTimeStamp.instance.Now;
        DateTime savedTimestamp = GetTimeStamp.GetTimeStampForKey(key);
        if (savedTimestamp == default(DateTime))
        {
            if (invokeFirstTime)
            {
                return true;
            }
            
            return false;
        }
        else
        {
            if (cachedTimestamp.Subtract(savedTimestamp).CompareTo(oftenThan) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    public static bool InvokeNoMoreOftenThan(this System.Action action, string key, TimeSpan oftenThan, bool registerEvent = false, bool invokeFirstTime = true)
    {
        if(action == null) 
        {
            DDebug.LogError("action is null");
            return false;
        }
        
        if (!GetTimeStamp.instance.IsSync)
        {
            if (registerEvent)
            {
                // The handler removes itself while timeStampSync is being dispatched, so EvtBase
                // defers the removal until that dispatch ends; the retry uses the default
                // invokeFirstTime of true and does not register again.
                EvtDelegate onEvent = null;
                onEvent = () =>
                              {
                                  action.InvokeNoMoreOftenThan(key, oftenThan);
                                  Evt.Unregister("timeStampSync", onEvent);
                              };
                Evt.Register("timeStampSync", onEvent);
            }
            return false;
        }

        DateTime cachedTimestamp = GetTimeStamp.instance.Now;
        DateTime savedTimestamp = GetTimeStamp.GetTimeStampForKey(key);
        
        // First use stores the current time even when invokeFirstTime is false, so the interval
        // starts counting from this call.
        if(savedTimestamp == default(DateTime)) {
            GetTimeStamp.SaveTimeStampForKey(cachedTimestamp, key);
            
            if (invokeFirstTime)
            {
                action.Invoke();
                return true;
            }
        }
        else 
        {
            if(cachedTimestamp.Subtract(savedTimestamp).CompareTo(oftenThan) >= 0) {
                // The stamp is saved before the action runs, so the interval is measured between
                // invocations.
                GetTimeStamp.SaveTimeStampForKey(cachedTimestamp, key);
                action.Invoke();
                return true;
            }
        }
        
        return false;
    }

    public static bool InvokeDaily(this System.Action action, string key, bool registerEvent = false, bool invokeFirstTime = true)
    {
        if (action == null)
        {
            DDebug.LogError("action is null");
            return false;
        }

        if (!GetTimeStamp.instance.IsSync)
        {
            if (registerEvent)
            {
                EvtDelegate onEvent = null;
                onEvent = () =>
                {
                    action.InvokeDaily(key, false, true);
                    Evt.Unregister("timeStampSync", onEvent);
                };
                Evt.Register("timeStampSync", onEvent);
            }
            return false;
        }

        DateTime cachedTimestamp = GetTimeStamp.instance.Now;
        DateTime savedTimestamp = GetTimeStamp.GetTimeStampForKey(key);

        if (savedTimestamp == default(DateTime))
        {
            GetTimeStamp.SaveTimeStampForKey(cachedTimestamp, key);
        
            if (invokeFirstTime)
            {
                action();
                return true;
            }
        }
        else
        {
            // Compares calendar dates, not elapsed time: a stamp saved late one evening and a call
            // a few minutes after midnight fire again.
            if (cachedTimestamp.Date != savedTimestamp.Date)
            {
                GetTimeStamp.SaveTimeStampForKey(cachedTimestamp, key);
                action();
                return true;
            }
        }
        return false;
    }
    
    public static bool InvokeOnceInTimeSpan(this System.Action action, string key, TimeSpan timeSpan, TimeSpan startingOffset, bool registerEvent = false)
    {
        if (action == null)
        {
            DDebug.LogError("action is null");
            return false;
        }

        if (!GetTimeStamp.instance.IsSync)
        {
            if (registerEvent)
            {
                EvtDelegate onEvent = null;
                // The retry passes no registerEvent, so it does not hook itself again if the clock
                // is still unsynced.
                onEvent = () =>
                              {
                                  action.InvokeOnceInTimeSpan(key, timeSpan, startingOffset);
                                  Evt.Unregister("timeStampSync", onEvent);
                              };
                Evt.Register("timeStampSync", onEvent);
            }
            return false;
        }

        DateTime cachedTimestamp = GetTimeStamp.instance.Now;
        DateTime savedTimestamp = GetTimeStamp.GetTimeStampForKey(key);

        // On first use the action always runs, and the saved stamp is the value GetTimeStamp.Floor
        // gives for now and timeSpan, shifted by startingOffset, instead of the raw current time.
        bool invokeFirstTime = false;
        
        if (savedTimestamp == default(DateTime)) {
            invokeFirstTime = true;
            savedTimestamp = GetTimeStamp.Floor(cachedTimestamp, timeSpan).Add(startingOffset);
            GetTimeStamp.SaveTimeStampForKey(savedTimestamp, key);
        }
        
        // Later calls fire once the time since the saved stamp reaches timeSpan, and the new stamp
        // is computed from the current time in the same way as on first use.
        if(invokeFirstTime || cachedTimestamp.Subtract(savedTimestamp).CompareTo(timeSpan) >= 0) {
            savedTimestamp = GetTimeStamp.Floor(cachedTimestamp, timeSpan).Add(startingOffset);
            GetTimeStamp.SaveTimeStampForKey(savedTimestamp, key);
            action.Invoke();
            return true;
        }

        return false;
    }
}
