using Agilent.SA.InstInterfaces;
using Keysight.Ccl.Api;
using Keysight.SA.Data;

namespace Agilent.SA.SystemInternal
{
    /// <summary>
    /// Posts the errors of the keyed LXI parameters to the instrument's error queue
    /// (Illegal parameter value, with the key or argument in the text). Posting does not throw.
    /// </summary>
    public static class LxiErrors
    {
        /// <summary>
        /// A key that no parameter of the array holds.
        /// </summary>
        public static void InvalidKeyError(string key)
        {
            Post("Key '" + key + "' does not exist.");
        }

        /// <summary>
        /// An exact key (key plus the LXI key suffix) that no parameter of the array holds.
        /// </summary>
        public static void InvalidExactKeyError(string exactKey)
        {
            InvalidKeyError(exactKey.Replace(LxiNames.lxiKey, ""));
        }

        /// <summary>
        /// An exact key that a parameter of the array already holds.
        /// </summary>
        public static void ExactKeyExistsError(string exactKey)
        {
            Post("Key '" + exactKey.Replace(LxiNames.lxiKey, "") + "' already exists.");
        }

        /// <summary>
        /// An argument that cannot be read (a date or time in the wrong form).
        /// </summary>
        public static void InvalidArgumentError(string argument)
        {
            Post("Invalid argument '" + argument + "'.");
        }

        /// <summary>
        /// A value that the parameter refuses, with the reason.
        /// </summary>
        public static void IllegalParameterError(string message)
        {
            Post(message);
        }

        private static void Post(string message)
        {
            IMessageService messageService = InstrumentServiceProvider.GetService<IMessageService>();
            if (messageService != null)
            {
                messageService.PostErrorMsg(ScpiStatusNumber.IllegalParameterValue, message);
            }
        }
    }
}
