namespace Fenlera
{
    /// <summary>
    /// A system that SystemLoader starts once every system it depends on reports loaded.
    /// </summary>
    public interface ILoadableSystem
    {
        void StartLoad();

        bool IsLoaded();

        ILoadableSystem[] GetDependencies();
    }
}
