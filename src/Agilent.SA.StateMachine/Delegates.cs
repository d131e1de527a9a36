namespace Agilent.SA.StateMachine
{
    /// <summary>
    /// EntryHandler
    /// </summary>
    public delegate void EntryHandler();

    /// <summary>
    /// ExitHandler
    /// </summary>
    public delegate void ExitHandler();

    /// <summary>
    /// TransitionHandler
    /// </summary>
    public delegate void TransitionHandler();
}
