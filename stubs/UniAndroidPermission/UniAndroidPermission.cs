// Stands in for UniAndroidPermission (sanukin39's Android runtime-permission plugin, early release): off Android every permission is granted.
using System;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission) { return true; }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        if (onAllow != null) onAllow();
    }
}
