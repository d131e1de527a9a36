namespace Agilent.SA.StateMachine
{
    /// <summary>
    /// Specifies the type of StateMachine state handling method linking.
    /// </summary>
    public enum ECodingType
    {
        /// <summary>
        /// Automatic linking; name convention is [StateType]Entry/[StateType]Exit.
        /// </summary>
        Automatic,
        /// <summary>
        /// Manual linking; attributes must be used; e.g. [SmStateOnEntryAttribute(ESmAppStates.Idle)].
        /// </summary>
        WithAttributes
    }
}
