namespace Keysight.SA.Data
{
    /// <summary>
    /// A request to set a parameter's value, queued to the <see cref="AsyncSetter"/>.
    /// </summary>
    public class AsyncSetQueueItem<TParameter, TValue>
        where TParameter : IParameter<TValue>
    {
        private readonly TParameter m_Parameter;
        private readonly TValue m_Value;

        public AsyncSetQueueItem(TParameter parameter, TValue value)
        {
            m_Parameter = parameter;
            m_Value = value;
        }

        public void Execute()
        {
            m_Parameter.Value = m_Value;
        }
    }
}
