/*
 * Keeps one quality level in ObscuredPrefs and applies it in two ways: it switches Unity's quality
 * setting by name and sets the screen resolution according to DPI. The level is cached in a static
 * field that starts as UNDEFINED. GetQuality fills the cache from prefs. SetQuality applies a
 * change and dispatches QUALITY_LEVEL_CHANGE. RestoreSavedQuality applies the saved value without
 * dispatching anything.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class QualityController
{
    public struct Event
    {
        public const string QUALITY_LEVEL_CHANGE = "QualityController.QUALITY_LEVEL_CHANGE";
    }

    public enum QualityLevel
    {
        /**
         * WARRNING!!!!!!!!!!!!!!!!!!!!
         * Modifying those integer values will break saved level values
         */
        HIGH = 0,
        NORMAL = 1,
        LOW = 2,
        /// <summary>
        /// Used only as the "not read yet" value of the cache; it lies outside the qualityLevels
        /// array.
        /// </summary>
        UNDEFINED = 100
    }

    /// <summary>
    /// Indexed by the enum value: HIGH maps to "AndroidFull", NORMAL to "AndroidHalf" and LOW to
    /// "AndroidLow". The names must exist in Unity's quality settings.
    /// </summary>
    private static string[] qualityLevels = { "AndroidFull", "AndroidHalf", "AndroidLow" };

    private const string QUIALITY_LEVEL_KEY = "QUALITY_SETTING";
    private static QualityLevel qualityLevel = QualityLevel.UNDEFINED;
    private const QualityLevel DEFAULT_QUALITY = QualityLevel.HIGH;

    public static bool QualityWasNeverSet()
    {
        // -1 is the default for a missing key, so a stored -1 also counts as never set.
        if (ObscuredPrefs.GetInt(QUIALITY_LEVEL_KEY, -1) == -1)
        {
            return true;
        }
        return false;
    }

    public static QualityLevel GetQuality()
    {
        if (qualityLevel == QualityLevel.UNDEFINED)
        {
            // Read from prefs only on the first call; later calls return the cached value.
            qualityLevel = (QualityLevel)ObscuredPrefs.GetInt(QUIALITY_LEVEL_KEY, (int)DEFAULT_QUALITY);
        }
        return qualityLevel;
    }

    public static void RestoreSavedQuality(bool applyExpensiveChanges = true)
    {
        // Can run even when the cached level already matches. Then SetQualityLevel returns early,
        // but the resolution is still applied again.
        SetQualityInternal((QualityLevel)ObscuredPrefs.GetInt(QUIALITY_LEVEL_KEY, (int)DEFAULT_QUALITY), applyExpensiveChanges);
    }

    public static void SetQuality(QualityLevel qualityLevel, bool applyExpensiveChanges = true)
    {
        // Compares with the cache, which is still UNDEFINED if nothing has read or set it yet, so
        // the first call always applies the level.
        if (qualityLevel == QualityController.qualityLevel)
        {
            return;
        }
        SetQualityInternal(qualityLevel, applyExpensiveChanges);
        Evt<QualityLevel>.Dispatch(Event.QUALITY_LEVEL_CHANGE, qualityLevel);
    }

    private static void SetQualityInternal(QualityLevel qualityLevel, bool applyExpensiveChanges = true)
    {
        SetQualityLevel(qualityLevel, applyExpensiveChanges);
        // Runs even when SetQualityLevel returned early.
        SetResQuality(qualityLevel);
    }

    private static void SetQualityLevel(QualityLevel qualityLevel, bool applyExpensiveChanges = true)
    {
        if (qualityLevel == QualityLevel.UNDEFINED)
        {
            return;
        }
        if (qualityLevel == QualityController.qualityLevel)
        {
            return;
        }
        // Unknown enum values outside 0 to 2 are logged and ignored.
        int index = (int)qualityLevel;
        if (index < 0 || index >= qualityLevels.Length)
        {
            DDebug.LogError("Requested quality level index exceeds defined levels array.", LogTags.Quality);
            return;
        }
        string name = qualityLevels[index];
        string[] levels = QualitySettings.names;
        // The level is cached and saved only after its name is found, so a name mismatch leaves
        // both the cache and the pref unchanged.
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i] == name)
            {
                QualityController.qualityLevel = qualityLevel;
                ObscuredPrefs.SetInt(QUIALITY_LEVEL_KEY, (int)qualityLevel);
                QualitySettings.SetQualityLevel(i, applyExpensiveChanges);
                return;
            }
        }
        DDebug.LogError("Quality levels in this script dont match ones defined in Unity Editor", LogTags.Quality);
    }

    private static int _width = -1;
    private static int width
    {
        get
        {
            // The first value read is kept, so later calls scale from the starting screen size
            // instead of from a size already reduced by SetResolution.
            if (_width < 0)
            {
                _width = Screen.width;
            }
            return _width;
        }
    }

    private static int _height = -1;
    private static int height
    {
        get
        {
            if (_height < 0)
            {
                _height = Screen.height;
            }
            return _height;
        }
    }

    private static float _screenDPI = -1;
    private static float screenDPI
    {
        get
        {
            if (_screenDPI < 0)
            {
                _screenDPI = Screen.dpi;
            }
            return _screenDPI;
        }
    }

    /// <summary>
    /// Scaling thresholds in DPI. Screen.dpi reads 0 when Unity cannot tell, which stays below both
    /// thresholds and keeps full resolution.
    /// </summary>
    private static float lowDPI = 200;
    private static float normalDPI = 280;
    private static void SetResQuality(QualityLevel quality)
    {
        if (quality == QualityLevel.HIGH)
        {
            Screen.SetResolution(width, height, true);
        }
        else if (quality == QualityLevel.NORMAL)
        {
            if (screenDPI > normalDPI)
            {
                float scale = normalDPI / screenDPI;
                // Example: at 420 DPI the scale is 280 / 420, so 1920x1080 becomes 1280x720.
                Screen.SetResolution(Mathf.RoundToInt(width * scale), Mathf.RoundToInt(height * scale), true);
            }
            else
            {
                Screen.SetResolution(width, height, true);
            }
        }
        else if (quality == QualityLevel.LOW)
        {
            // Example: at 420 DPI the scale is 200 / 420, so 1920x1080 becomes 914x514. At 200 DPI
            // or less no resolution is set, so the current one stays.
            if (screenDPI > lowDPI)
            {
                float scale = lowDPI / screenDPI;
                Screen.SetResolution(Mathf.RoundToInt(width * scale), Mathf.RoundToInt(height * scale), true);
            }
        }
    }
}
