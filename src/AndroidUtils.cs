using UnityEngine;

// The app's internal files folder, apart from persistentDataPath (Android keeps a second copy of the save there);
// here the folder "internal" inside the data folder.
public static class AndroidUtils {
    public static string GetInternalDataPath () {
        return System.IO.Path.Combine(Application.persistentDataPath, "internal");
    }
}
