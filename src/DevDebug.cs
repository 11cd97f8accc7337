using UnityEngine;

public class DevDebug : MonoBehaviour {

    /// <summary>
    /// Logs a message simillar to Debug.Log.
    /// Only writes the logString if the build is a DEBUG build.
    /// </summary>
    public static void LogMardevmil(string logString) {

        #if DEBUG

            print(logString);

        #endif
    }

    /// <summary>
    /// Logs an Error, simillar to Debug.LogError
    /// Only writes the logString if it is a DEBUG build
    /// </summary>
    public static void LogErrorMardevmil(string logString) {

        #if DEBUG
            Debug.LogError(logString);

        #endif
    }

    /// <summary>
    /// Logs a message simillar to Debug.Log.
    /// Only writes the logString if the build is a DEBUG build.
    /// </summary>
    public static void LogDralara(string logString) {

        #if DEBUG

            print(logString);

        #endif
    }

    public static void Log(string logString)
    {
#if DEBUG
        Debug.Log(logString);
#endif
    }

    public static void LogError(string logString)
    {
#if DEBUG
        Debug.LogError(logString);
#endif
    }
}
