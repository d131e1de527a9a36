namespace Agilent.SA.Serialize
{
    /// <summary>
    /// raised around the export and import operations of a data serializer
    /// </summary>
    /// <param name="sender">the serializer</param>
    /// <param name="index">index of the export or import operation</param>
    public delegate void DataSerializerEvent(object sender, int index);
}
