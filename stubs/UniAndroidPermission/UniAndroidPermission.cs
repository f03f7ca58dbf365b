// Stands in for UniAndroidPermission (sanukin39's Android runtime-permission plugin, early release): every permission is granted unless the host refuses it.
using System;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    // For the host and tests: the user refuses the permission (the host's Reset grants it again).
    public static bool Refused;

    public static bool IsPermitted(AndroidPermission permission) { return !Refused; }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        Action answer = Refused ? onDeny : onAllow;
        if (answer != null) answer();
    }
}
