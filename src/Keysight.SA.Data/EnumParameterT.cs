/*
 * Types the enum parameter by T, converting between T and Enum by boxing, and makes CreateSimilar
 * build parameters of the same generic type.
 */
namespace Keysight.SA.Data
{
    using System.ComponentModel;

    /// <summary>
    /// An enum parameter of the enum type <typeparamref name="T"/>.
    /// </summary>
    [DesignerCategory("")]
    public class EnumParameter<T> : EnumParameter, IEnumParameter<T>
    {
        public EnumParameter(bool autoGenerateMembers)
            : this(autoGenerateMembers, null)
        {
        }

        public EnumParameter(bool autoGenerateMembers, EnumDisplayNameDelegate displayNameGetMethod)
            : base(typeof(T), autoGenerateMembers, displayNameGetMethod)
        {
        }

        public new T Value
        {
            // The cast goes through object because the compiler cannot convert an unconstrained T
            // to or from Enum directly. A T that is not an enum fails at run time.
            get { return (T)(object)base.Value; }
            set { base.Value = (System.Enum)(object)value; }
        }

        public new T DefaultValue
        {
            get { return (T)(object)base.DefaultValue; }
            set { base.DefaultValue = (System.Enum)(object)value; }
        }

        public new T PreviousValue
        {
            // With no previous value this returns default(T), the enum's zero value, whether or
            // not a member is declared for zero.
            get { return base.PreviousValue == null ? default(T) : (T)base.PreviousValue; }
        }

        /// <summary>
        /// This override makes CreateSimilarEnumParameter on an EnumParameter&lt;T&gt; return an
        /// EnumParameter&lt;T&gt; rather than a plain EnumParameter.
        /// </summary>
        protected override EnumParameter CreateSimilar(bool autoGenerateMembers, EnumDisplayNameDelegate displayNameGetMethod)
        {
            return new EnumParameter<T>(autoGenerateMembers, displayNameGetMethod);
        }
    }
}
