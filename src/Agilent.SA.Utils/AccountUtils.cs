using System;
using System.Security.Principal;
using Microsoft.Win32;

namespace Agilent.SA.Utils
{
    public class AccountUtils
    {
        private static string _userTag;
        private static string _userName;
        private static bool _isAgilent;
        private static bool _isFactory;
        private static bool _isService;

        static AccountUtils()
        {
            _userTag = "";
            _userName = "";
            _isAgilent = false;
            _isFactory = false;
            _isService = false;

            _userTag = WindowsIdentity.GetCurrent().Name;
            // IndexOf returns -1 when there is no backslash, so +1 gives 0 and the whole name is
            // kept; "DOMAIN\SAService" becomes "saservice".
            _userName = _userTag.Substring(_userTag.IndexOf('\\') + 1).ToLower();

            if (_userTag.IndexOf("AGILENT", 0, StringComparison.InvariantCultureIgnoreCase ) != -1
                 ||
                _userTag.IndexOf("KEYSIGHT", 0, StringComparison.InvariantCultureIgnoreCase) != -1
                )
            {
                _isAgilent = true;
            }

            if (_userName == "saservice")
            {
                _isService = true;
            }

            bool vista = Environment.OSVersion.Version.Major >= 6;
            // This test does not look at the user at all, so any account on such a machine is
            // treated as factory.
            bool factoryMachine = vista &&
                                  System.IO.Directory.Exists(@"C:\Program Files\Agilent\OF_UTILS");
            // Is this a factory machine?
            bool isFactory = 
                (_userName == "safactory") && 
                WMIQuery.Instance.FindUserinLocalGroup(_userName, "manufacturing");

            
            if ( isFactory || factoryMachine )
            {
                _isFactory = true;
            }
        }
        public static bool Authorize
        {
            get
            {
                if (_isFactory || _isService)
                {
                    // user = safactory or saservice
                    return true;
                }
                return false;
            }
        }
        public static bool AuthorizeInternal
        {
            get
            {
                if (_isService || _isFactory)
                {
                    return true;
                }
                return false;
            }
        }
        public static bool IsAgilent
        {
            get
            {
                return _isAgilent;
            }
        }
        public static bool IsFactory
        {
            get
            {
                return _isFactory;
            }
        }
        public static bool IsService
        {
            get
            {
                return _isService;
            }
        }
        public static string UserName
        {
            get
            {
                return _userName;
            }
        }
    }
}
