namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A parameter whose value lives in its data element and is formatted and parsed through a UI adapter
    /// of type <typeparamref name="TUIAdapter"/>; its value type is that of the element's value.
    /// </summary>
    public abstract class Parameter<TUIAdapter> : Parameter, IFormatAdapter<TUIAdapter>
        where TUIAdapter : new()
    {
        private readonly TUIAdapter m_Adapter = new TUIAdapter();

        protected Parameter(DataElement dataElement)
            : base(dataElement, dataElement.Value == null ? null : dataElement.Value.GetType(), null)
        {
            base.Value = dataElement.Value;
            base.DefaultValue = dataElement.Value;
        }

        TUIAdapter IFormatAdapter<TUIAdapter>.FormattingUIAdapter
        {
            get { return m_Adapter; }
        }

        TUIAdapter IFormatAdapter<TUIAdapter>.ParsingUIAdapter
        {
            get { return m_Adapter; }
        }

        /// <summary>
        /// Steps the value up, as the up key does.
        /// </summary>
        public abstract void StepUp();

        /// <summary>
        /// Steps the value down, as the down key does.
        /// </summary>
        public abstract void StepDown();
    }
}
