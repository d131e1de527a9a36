namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter holding a list of values; <see cref="ElementType"/> is a parameter describing one element.
    /// </summary>
    public interface IListParameter : IParameter<ListValue>
    {
        IParameter ElementType { get; set; }

        int MaxLength { get; set; }
    }
}
