/*
 * A keyed, labelled string result whose Value is produced on demand by a callback; Key and Label
 * are fixed once the object is constructed.
 */
using System;

namespace Agilent.SA.Instrument.Shared
{
    public class StringResult : IStringResult
    {
        public StringResult(string key, string lbl, Func<string> callBk)
        {
            Key = key;
            Label = lbl;
            _callBack = callBk;
        }

        public string Key
        {
            get;
            private set;
        }

        public string Value 
        {
            // The callback runs on every read, so the value is never cached; a null callback
            // yields an empty string.
            get { return _callBack != null ? _callBack() : ""; }
        }

        public string Label
        {
            get;
            private set;
        }
        private Func<string> _callBack;
    }
}
