namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// Instrument service that creates resource managers and hands them out by name.
    /// </summary>
    public interface ISAResourceManagerFactory
    {
        ISAResourceManager CreateResourceManager(string name, string resourceFileName);
        ISAResourceManager GetResourceManager(string name);
    }
}
