using System;
using System.Globalization;
using System.Reflection;
using Keysight.Ccl.Api.UI.Scpi;

namespace Keysight.Ccl.Api.UI.UIAdapters
{
    /// <summary>
    /// Calls a method of the instrument with the values of SCPI settings as its arguments,
    /// and stores what it returns in a result setting.
    /// </summary>
    public abstract class UIAction
    {
        private readonly Delegate m_method;
        private readonly IScpiSetting m_result;
        private readonly IScpiSetting[] m_arguments;

        protected UIAction(Delegate method, IScpiSetting result, IScpiSetting[] arguments)
        {
            m_method = method;
            m_result = result;
            m_arguments = arguments ?? new IScpiSetting[0];
        }

        public Delegate Method
        {
            get { return m_method; }
        }

        public IScpiSetting Result
        {
            get { return m_result; }
        }

        public IScpiSetting[] Arguments
        {
            get { return m_arguments; }
        }

        /// <summary>
        /// Calls the method with the arguments' current values; the result setting receives its return value.
        /// </summary>
        public void Invoke()
        {
            object result = Call(m_method, m_arguments);
            if (m_result != null)
            {
                m_result.Value = result;
            }
        }

        /// <summary>
        /// Calls a delegate with the values of settings, converted to the types of its parameters.
        /// An exception of the method is thrown as it is, not wrapped.
        /// </summary>
        public static object Call(Delegate method, IScpiSetting[] arguments)
        {
            if (method == null)
            {
                return null;
            }

            ParameterInfo[] infos = method.Method.GetParameters();
            object[] values = new object[infos.Length];
            for (int i = 0; i < infos.Length && arguments != null && i < arguments.Length; i++)
            {
                values[i] = ConvertTo(arguments[i].Value, infos[i].ParameterType);
            }

            try
            {
                return method.DynamicInvoke(values);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                throw;
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                if (value is string)
                {
                    return Enum.Parse(type, (string)value, true);
                }
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
