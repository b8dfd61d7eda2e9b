using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Game logging: each message goes to the engine log with its tag in front, for example
/// "[PERSISTENT] Bundle server address is: ...".
/// </summary>
public static class DDebug
{
	public static void Log(object message, LogTags tag = LogTags.Unspecified)
	{
		Debug.Log(Format(message, tag));
	}

	public static void LogWarning(object message, LogTags tag = LogTags.Unspecified)
	{
		Debug.LogWarning(Format(message, tag));
	}

	public static void LogError(object message, LogTags tag = LogTags.Unspecified)
	{
		Debug.LogError(Format(message, tag));
	}

	/// <summary>
	/// The build date is the write time of the game assembly, in UTC, as "yyyy-MM-dd HH:mm".
	/// </summary>
	public static string GetBuildDate()
	{
		return BuildDate().ToString("yyyy-MM-dd HH:mm");
	}

	public static int GetSecondsFrom1970ToBuildDate()
	{
		return (int)(BuildDate() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	private static DateTime BuildDate()
	{
		return File.GetLastWriteTimeUtc(typeof(DDebug).Assembly.Location);
	}

	private static string Format(object message, LogTags tag)
	{
		return "[" + tag + "] " + message;
	}
}
