// Stand-in for the phone's haptics (MoreMountains.NiceVibrations): prints what it is asked, keeps the active flag.
using System;
using UnityEngine;

namespace MoreMountains.NiceVibrations;

public enum HapticTypes { Selection }

public static class MMVibrationManager
{
    static bool active = true;

    static MMVibrationManager() => EngineHost.Resetting += () => active = true;

    public static bool HapticsSupported()
    {
        Console.WriteLine("[haptics] supported: true");
        // Always true here, while the real manager reports whether the device can do haptics.
        return true;
    }

    public static void SetHapticsActive(bool status)
    {
        active = status;
        Console.WriteLine("[haptics] active: " + status);
    }

    public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false, bool alsoRumble = false,
        MonoBehaviour coroutineSupport = null, int controllerID = -1) =>
        Console.WriteLine(active ? "[haptics] " + type : "[haptics] " + type + " skipped (haptics inactive)");
}
