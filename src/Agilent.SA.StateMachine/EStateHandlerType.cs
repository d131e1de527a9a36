namespace Agilent.SA.StateMachine
{
    /// <summary>
    /// Defined methods types within StateMachine component.
    /// </summary>
    /// <remarks>
    /// Entry = Method that is called to change entering the specified state.
    /// Exit  = Method that is called to exit the state.
    /// </remarks>
    public enum EStateHandlerType
    {
        /// <summary>
        /// Method type that is called to change entering the specified state.
        /// </summary>
        Entry,
        /// <summary>
        /// Method type that is called to exit the state.
        /// </summary>
        Exit
    }
}
