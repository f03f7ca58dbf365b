// Stands in for the game's DragonBones wrapper factory (skeletal-animation renderer): there is no armature cache to clear.
public class DragonBonesFactory
{
    static DragonBonesFactory _instance;
    public static DragonBonesFactory Instance { get { return _instance ?? (_instance = new DragonBonesFactory()); } }

    public void ClearArmatureCache() { }
}
