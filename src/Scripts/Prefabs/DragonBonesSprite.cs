using UnityEngine;

/// <summary>
/// Skeletal (DragonBones) animation of a unit, loaded from DragonBonesPath
/// </summary>
public class DragonBonesSprite : AnimatorBase
{
    public string DragonBonesPath;
    public Vector3 OffsetPos;
    public Vector3 Scale = new Vector3(1f, 1f, 1f);

    public void PlayAnimation(string name)
    {
        Play(name);
    }
}
