using System;
using Agilent.SA.InstInterfaces;
using System.ComponentModel;

namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of string parameters saved to the CDF
    /// </summary>
    [DesignerCategory("")]
    public class StringParameterArray : ParameterArray, IStringParameterArray
    {

        /// <summary>
        /// A generic parameter array of string parameters
        /// </summary>
        public StringParameterArray()
        {
            DefaultValue = string.Empty;
        }

        /// <summary>
        /// Creates a copy of the array.
        /// </summary>
        /// <returns>
        /// A new StringParameterArray instance.
        /// </returns>
        protected override IParameterArray CreateSimilar()
        {
            // Subclasses are built through Activator, so every subclass needs a public
            // parameterless constructor.
            if (GetType() == typeof(StringParameterArray))
            {
                return new StringParameterArray();
            }
            else
            {
                return Activator.CreateInstance(GetType()) as IParameterArray;
            }
        }

        /// <summary>
        /// Retrieves the Parameter of a given index.
        /// </summary>
        /// <param name="index">
        /// Index of parameter.
        /// </param>
        /// <returns>
        /// The parameter referenced by the index.
        /// </returns>
        public IStringParameter this[int index]
        {
            get
            {
                // An empty array returns null for any index. On a non-empty array the index goes
                // to m_Data unchecked.
                if (m_Data.Count > 0)
                {
                    return (IStringParameter)m_Data[index];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the DefaultValue property for the StringParameterArray
        /// </summary>
        public string DefaultValue
        {
            get
            {
                // If the base holds a non-string default, reading the getter replaces it with an
                // empty string so the cast below can't fail. A null default is returned as null.
                if (base.DefaultValue != null && base.DefaultValue.GetType() != typeof(string))
                {
                    base.DefaultValue = string.Empty;
                }
                return (string)base.DefaultValue;
            }
            set
            {
                // String != compares contents, so assigning an equal string never reaches the base
                // setter. Reading DefaultValue here can itself reset a non-string default.
                if (value != this.DefaultValue)
                {
                    base.DefaultValue = value;
                }
            }
        }

        /// <summary>
        /// Finds the index corresponding to the value string in the array
        /// </summary>
        /// <param name="val">The string name to find</param>
        /// <returns>The index that contains the entry with the corresponding name, -1 if not found</returns>
        public new int FindIndex(string val)
        {
            return base.FindIndex(val);
        }
        /// <summary>
        /// The IsValid version of the StringParameterArray
        /// </summary>
        /// <param name="value">The string to be validated</param>
        /// <returns>True if a valid string is provided</returns>
        public new bool IsValid(string value)
        {
            return base.IsValid(value);
        }

        /// <summary>
        /// The validate version of the StringParameterArray.
        /// </summary>
        /// <param name="value">
        /// The value to be validated.
        /// </param>
        /// <returns>
        /// The valid string index or empty string if there is none.
        /// </returns>
        public new string Validate(string value)
        {
            return (string)base.Validate(value);
        }

        /// <summary>
        /// A virtual method which creates a copy of this parameter
        /// </summary>
        /// <returns>A clone of this parameter</returns>
        protected override IParameter CreateParameter()
        {
            // Each new element starts with the array's default as both its default and its value,
            // and it shares the array's Key.
            StringParameter param = new StringParameter();
            param.DefaultValue = this.DefaultValue;
            param.Value = param.DefaultValue;
            param.Key = Key;
            return param;
        }
    }
}
