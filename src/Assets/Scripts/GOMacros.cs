/*
 * Extension helpers on GameObject for scale, colour, visibility, angles, distances and positions,
 * plus a lookup of a sprite by name in an atlas loaded through AssetManager. Each works directly
 * on the object's transform or components and keeps no state.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GOMacros
{
    public static void SetScale(this GameObject go, float x, float y, float z)
    {
        go.transform.localScale = new Vector3(x, y, z);
    }

    //Channels are 0-255
    public static void SetColor(this GameObject go, int r, int g, int b, int a)
    {
        // Each 0-255 channel is divided into Unity's 0-1 range; e.g. 128 gives about 0.502.
        Color color = new Color(r / 255f, g / 255f, b / 255f, a / 255f);

        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        Graphic graphic = go.GetComponent<Graphic>();
        Renderer renderer = go.GetComponent<Renderer>();
        // Only the first of SpriteRenderer, UI Graphic or other Renderer is tinted.
        // SpriteRenderer, itself a Renderer, is checked first so its color is set rather than its
        // material's. Reading renderer.material gives this object its own material instance.
        if (sprite != null)
            sprite.color = color;
        else if (graphic != null)
            graphic.color = color;
        else if (renderer != null)
            renderer.material.color = color;
    }

    //Shows or hides every renderer without deactivating the object
    public static void SetVisible(this GameObject go, bool visible)
    {
        // Passing true includes inactive children, so their renderers are set as well and show
        // accordingly once activated.
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = visible;
        }
    }

    public static bool IsVisible(this GameObject go)
    {
        // True when any renderer, including those on inactive children, is enabled; false when
        // there are none.
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.enabled)
                return true;
        }
        return false;
    }

    //Degrees
    public static float getAngleTo(this GameObject go, GameObject target)
    {
        Vector3 delta = target.transform.position - go.transform.position;
        // Measured counterclockwise from +x, from -180 to 180; a target straight above gives 90.
        return Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
    }

    public static float getDistanceTo(this GameObject go, GameObject target)
    {
        // Only x and y count; z is ignored.
        return Vector2.Distance(go.getGlobalPos(), target.getGlobalPos());
    }

    public static void drawRayTo(this GameObject go, GameObject target, Color color)
    {
        Debug.DrawLine(go.transform.position, target.transform.position, color);
    }

    public static void translateLocal(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition += new Vector3(x, y, z);
    }

    public static Vector2 getGlobalPos(this GameObject go)
    {
        return new Vector2(go.transform.position.x, go.transform.position.y);
    }

    //Point of this object's collider closest to the other object
    public static Vector3 getPointOfContact(this GameObject go, GameObject other)
    {
        Collider2D col = go.GetComponent<Collider2D>();
        // With no collider, the bounds shrink to the object's position, so that point is returned
        // in x and y.
        Bounds bounds = col != null ? col.bounds : new Bounds(go.transform.position, Vector3.zero);
        Vector3 pos = other.transform.position;

        // The other's position is clamped into the box, so a point already inside comes back
        // unchanged; z is the other's own.
        return new Vector3(
            Mathf.Clamp(pos.x, bounds.min.x, bounds.max.x),
            Mathf.Clamp(pos.y, bounds.min.y, bounds.max.y),
            pos.z);
    }

    public static Sprite loadSpritefromAtlas(this MonoBehaviour mb, string atlasPath, string spriteName)
    {
        // Linear search of the atlas: the first sprite with the name wins, and the result is null
        // when none matches.
        foreach (Sprite sprite in AssetManager.Instance.LoadSpriteAtlas(atlasPath))
        {
            if (sprite.name == spriteName)
                return sprite;
        }
        return null;
    }
}
