using System;
using Keysight.Ccl.Api.UI.UIAdapters;

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// An action that runs at once when its command is executed: a callback with fixed
    /// method parameters (an array action gets the array index). Without a callback it does nothing
    /// beyond the command it belongs to.
    /// </summary>
    public class ImmediateAction
    {
        private bool m_isArray;
        private Delegate m_callback;
        private IScpiSetting[] m_methodParameters = new IScpiSetting[0];

        /// <summary>
        /// True when the action works on an array element, given by its first method parameter.
        /// </summary>
        public bool IsArray
        {
            get { return m_isArray; }
            set { m_isArray = value; }
        }

        /// <summary>
        /// The method that the action calls.
        /// </summary>
        public Delegate CallbackDelegate
        {
            get { return m_callback; }
            set { m_callback = value; }
        }

        /// <summary>
        /// The settings whose values are passed to the callback.
        /// </summary>
        public IScpiSetting[] MethodParameters
        {
            get { return m_methodParameters; }
            set { m_methodParameters = value ?? new IScpiSetting[0]; }
        }

        /// <summary>
        /// Runs the callback, if any, with the values of the method parameters.
        /// </summary>
        public void Invoke()
        {
            UIAction.Call(m_callback, m_methodParameters);
        }
    }
}
