using UnityEngine;

// The app's internal files folder (Android keeps a second copy of the save there).
public static class AndroidUtils {
    public static string GetInternalDataPath () {
        return Application.persistentDataPath;
    }
}
