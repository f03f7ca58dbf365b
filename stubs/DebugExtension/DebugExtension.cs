// Stands in for Arkham Interactive's Debug Extension (editor gizmo drawing): draws nothing.
using UnityEngine;

public static class DebugExtension
{
    public static void DebugCircle(Vector3 position, Vector3 up, Color color, float radius = 1.0f, float duration = 0, bool depthTest = true) { }
}
