// Stands in for UniAndroidPermission (sanukin39's Android runtime-permission plugin, early release): every permission is granted unless the host refuses it.
using System;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    // For the host and tests: the user refuses the permission (the host's Reset grants it again).
    public static bool Refused;
    // For tests: the user takes his time, and a request waits for Answer (the host's Reset answers at once again).
    public static bool Waits;
    static Action _onAllow, _onDeny;

    public static bool IsPermitted(AndroidPermission permission) { return !Refused; }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        _onAllow = onAllow; _onDeny = onDeny;
        if (!Waits) Answer(!Refused);
    }

    // For tests: the user answers the last request.
    public static void Answer(bool allow)
    {
        Refused = !allow;
        Action answer = allow ? _onAllow : _onDeny;
        if (answer != null) answer();
    }
}
