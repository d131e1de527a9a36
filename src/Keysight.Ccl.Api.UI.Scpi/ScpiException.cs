using System;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// Raised while a program message runs; carries the SCPI error number that the
    /// tree posts to the error queue.
    /// </summary>
    public class ScpiException : Exception
    {
        public const int CommandError = -100;
        public const int InvalidCharacter = -101;
        public const int SyntaxError = -102;
        public const int DataTypeError = -104;
        public const int ParameterNotAllowed = -108;
        public const int MissingParameter = -109;
        public const int UndefinedHeader = -113;
        public const int HeaderSuffixOutOfRange = -114;
        public const int InvalidSuffix = -131;
        public const int StringDataError = -150;
        public const int ExecutionError = -200;
        public const int ParameterError = -220;
        public const int SettingsConflict = -221;
        public const int DataOutOfRange = -222;
        public const int IllegalParameterValue = -224;

        private readonly int m_number;

        public ScpiException(int number, string message)
            : base(message)
        {
            m_number = number;
        }

        /// <summary>
        /// SCPI error number (negative for the standard errors).
        /// </summary>
        public int Number
        {
            get { return m_number; }
        }
    }
}
