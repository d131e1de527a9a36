namespace Keysight.SA.Data
{
    /// <summary>
    /// An object whose buffers are attached before use (<see cref="Prepare"/>) and let go after it (<see cref="Release"/>).
    /// </summary>
    public interface IResourceLifeCycle
    {
        void Prepare();

        void Release();
    }
}
