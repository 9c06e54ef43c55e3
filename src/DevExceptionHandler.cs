using System;
using System.Threading;
using UnityEngine;

public class DevExceptionHandler : MonoBehaviour {

    static bool isExceptionHandlingSetup = false;
    static int mainThreadId;
    
    public static void setupExceptionHandling() {
        if (!isExceptionHandlingSetup) {
            MDebug.Log("SETUP EXCEPTION HANDLER");
            isExceptionHandlingSetup = true;
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
#if UNITY_5_2 || UNITY_5_3_OR_NEWER || UNITY_5
            Application.logMessageReceivedThreaded += handleException;
#else
            Application.logMessageReceived += handleException;
#endif
        }
    }

    static void handleException(string condition, string stackTrace, LogType type) {
        if (type == LogType.Exception) {
            if (Thread.CurrentThread.ManagedThreadId != mainThreadId) {
                return;
            }
            MenuController controller = FindObjectOfType<MenuController>();
            if (controller == null) {
                return;
            }
            controller.showException(condition + "\n" + stackTrace);

        }
    }
}
