using Agilent.SA.Types;

namespace Keysight.SA.Data
{
    public interface ISupportedInputParameter
    {
        /// <summary>
        /// AddInputSupport and RemoveInputSupport can change the supported set, so this answer can
        /// change after construction.
        /// </summary>
        bool SupportsInput(SignalInput si);
        
        /// <summary>
        /// True if this measurement supports baseband I/Q hardware input
        /// </summary>
        bool SupportsBBIQ { get; }

        /// <summary>
        /// True if this measurement supports external mixing
        /// </summary>
        bool SupportsExtMixer { get; }

        /// <summary>
        /// Debugging support since we sometimes consume FrameworkParameters
        /// </summary>
        string DebugName { get; set; }

        /// <summary>
        /// Adds the indicated input to support
        /// </summary>
        void AddInputSupport(SignalInput si);

        /// <summary>
        /// Removes the indicated input from support
        /// </summary>
        void RemoveInputSupport(SignalInput si);
    }
}
