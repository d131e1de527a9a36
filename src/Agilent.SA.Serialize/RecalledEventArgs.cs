using System;

namespace Agilent.SA.Serialize
{
    /// Event handler class
    public class RecalledEventArgs : EventArgs
    {
        #region constants
        /// <summary>
        /// compare version constants
        /// </summary>
        public enum CompareVersionType
        {
            /// <summary>
            /// more new version
            /// </summary>
            Newer = 0,
            /// <summary>
            /// same version
            /// </summary>
            Same = 1,
            /// <summary>
            /// older version
            /// </summary>
            Older = 2,
        }
        #endregion

        /// <summary>
        /// model (internal value)
        /// </summary>
        readonly string _model;
        /// <summary>
        /// firmware_version
        /// </summary>
        readonly string _firmwareVersion;
        /// <summary>
        /// options
        /// </summary>
        readonly string _options;

        /// <summary>
        /// firmware version (A.01.00)
        /// </summary>
        String []_versions;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="model">internal model value</param>
        /// <param name="firmwareVersion">firmware version used for dat file test</param>
        /// <param name="options">options of instrument</param>
        public RecalledEventArgs(string model, string firmwareVersion, string options)
        {
            _model = model;
            _firmwareVersion = firmwareVersion;
            _options = options;
            // firmwareVersion must not be null. "A.01.02" splits into model "A", major 1 and minor
            // 2.
            _versions = _firmwareVersion.Split('.');
        }

        /// <summary>
        /// model (internal value)
        /// </summary>
        public string ModelName
        {
            get
            {
                return _model;
            }
        }
        /// <summary>
        /// version by A.01.01 format
        /// </summary>
        public string Version
        {
            get
            {
                return _firmwareVersion;
            }
        }

        /// <summary>
        /// Options.
        /// </summary>
        public string Options
        {
            get
            {
                return _options;
            }
        }

        /// <summary>
        /// A, B ....
        /// This object's model
        /// </summary>
        public string ModelVersion
        {
            get
            {
                // Split always yields at least one part, so [0] exists. An empty first part reads
                // as model "A".
                if (_versions[0] == null || _versions[0] == "")
                {
                    return "A";
                }
                return _versions[0];
            }
        }

        /// <summary>
        /// convert number charactor to int
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        int CharToInt(char c)
        {
            // Throws on any non-digit so that StringToInt stops there.
            if (c < '0' || '9' < c)
            {
                throw new FormatException();
            }
            return c - '0';
        }

        /// <summary>
        /// convert string to int
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        int StringToInt(string str)
        {
            if (str == null)
            {
                return 0;
            }

            // Parses the digits up to the first non-digit: "12b" gives 12, while "" and null give
            // 0.
            int result = 0;
            try
            {
                foreach (char c in str)
                {
                    int tmp = CharToInt(c);
                    result = result * 10 + tmp;
                }
            }
            catch (FormatException)
            {
            }
            return result;
        }

        /// <summary>
        /// major version number (01, 02 ...)
        /// </summary>
        public int MajorVersion
        {
            get
            {
                return StringToInt(_versions.Length > 1 ? _versions[1] : null);
            }
        }

        /// <summary>
        /// miner version number (00, 01 ..)
        /// </summary>
        public int MinorVersion
        {
            get
            {
                return StringToInt(_versions.Length > 2 ? _versions[2] : null);
            }
        }

        /// <summary>
        /// convert model version string to integer
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        int ModelToInt(string model)
        {
            // Letters A to Z map to 0 to 25. Null, empty, or any other first character maps to 0,
            // the same as "A".
            if (model == null || model == "")
            {
                return 0;
            }
            if (model[0] < 'A' || 'Z' < model[0])
            {
                return 0;
            }
            return model[0] - 'A';
        }
        /// <summary>
        /// compare this oject's version and _tgtVersion
        /// </summary>
        /// <param name="_tgtVersion"></param>
        /// <returns></returns>
        public CompareVersionType CompareVersion(string _tgtVersion)
        {
            // Model letter, then major, then minor decide in that order, and missing parts count
            // as 0. Against "A.01.02", "A.02.00" is Newer and "A.01.01" is Older. _tgtVersion must
            // not be null.
            string[] versions = _tgtVersion.Split('.');
            
           
            int ret = ModelToInt(ModelVersion) - ModelToInt(versions[0]);

            if (ret == 0)
            {
                ret = MajorVersion - StringToInt(versions.Length > 1 ? versions[1] : null);
                if (ret == 0)
                {
                    ret = MinorVersion - StringToInt(versions.Length > 2 ? versions[2] : null);
                }
            }
            if (ret == 0)
            {
                return CompareVersionType.Same;
            }
            if (ret < 0)
            {
                return CompareVersionType.Older;
            }
            return CompareVersionType.Newer;
        }
    }
}
