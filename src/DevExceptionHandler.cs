using System;
using UnityEngine;

public class DevExceptionHandler : MonoBehaviour {

    static bool isExceptionHandlingSetup = false;
    
    public static void setupExceptionHandling() {
        if (!isExceptionHandlingSetup) {
            MDebug.Log("SETUP EXCEPTION HANDLER");
            isExceptionHandlingSetup = true;
            Application.logMessageReceived += handleException;
#if UNITY_5_2 || UNITY_5_3_OR_NEWER || UNITY_5
            Application.logMessageReceivedThreaded += handleException;
#endif
        }
    }

    static void handleException(string condition, string stackTrace, LogType type) {
        if (type == LogType.Exception) {
            MenuController controller = FindObjectOfType<MenuController>();
            if (controller == null) {
                return;
            }
            controller.showException(condition + "\n" + stackTrace);

        }
    }
}
