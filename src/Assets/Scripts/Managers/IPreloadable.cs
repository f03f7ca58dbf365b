// A component with assets to load while the level preloads (PreloadInterface.LoadAssetsFromBehaviours)
public interface IPreloadable
{
    /// <summary>
    /// Runs during level preload; load here anything needed later in play.
    /// </summary>
    void PreloadAssets();
}
