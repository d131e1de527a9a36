namespace Agilent.SA.Serialize
{
    /// <summary>
    /// the operation a data serializer is set up for
    /// </summary>
    public enum SerializerMode
    {
        Export,
        Import
    }
}
