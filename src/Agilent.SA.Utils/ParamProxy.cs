#region Using Directives

using Keysight.SA.Data;

#endregion //Using Directives

//******************************************************************************
/// <summary>
/// Proxy classes are generic wrappers around our parameters that allow
/// translation from native types like double into more complex objects like
/// Frequency.
/// We don't want to invert the hierarchy, so we can't put these classes in
/// types where Frequency is in.
/// </summary>
//******************************************************************************
namespace Agilent.SA.Utils
{
   /// <summary>
   /// Contains IParameter and an object where the value is stored for
   /// get and set calls.
   /// </summary>
   public class ParamProxy
   {
      protected IParameter _parameter;

      ///<summary>
      /// Constructs a proxy for the given parameter.
      ///</summary>
      public ParamProxy(IParameter parameter)
      {
         _parameter = parameter;
      }

      ///<summary>
      /// Allows a derived class to return a value in the type they want to
      /// put in a .format file and also return the value to put out in a 
      /// remote interface.
      ///</summary>
      public virtual object Value
      {
         // The base proxy passes the value through with no conversion.
         get { return _parameter.Value; }
         set { _parameter.Value = value; }
      }

      ///<summary>
      /// Gets the parameter object associated with this proxy.
      ///</summary>
      public virtual IParameter Parameter
      {
         get { return _parameter; }
      }
   }

   /// <summary>
   /// Provides a generic way of wrapping up parameters and allowing the inner
   /// value to be converted into the outer type.  For instance, we have
   /// Frequency.MHz stored as a double to two types of calls: one in terms
   /// of the external value of the parameter which is in MHz, and another in
   /// terms of the internal value of the parameter (which is in Hz).
   /// </summary>
   public class ParamProxy<Teng, Tui> : ParamProxy
   {
      //Proxy old school
      private ParamProxyDelegate<Tui, Teng> _setter;
      /// <summary>
      /// The getter turns the stored Tui into the exposed Teng, and the setter turns it back.
      /// Either may be null and each is checked on its own, so a proxy can convert in one direction
      /// only.
      /// </summary>
      private ParamProxyDelegate<Teng, Tui> _getter;

      ///<summary>
      /// Constructs a proxy with the given value converters.
      ///</summary>
      public ParamProxy(IParameter parameter, ParamProxyDelegate<Tui, Teng> setter, ParamProxyDelegate<Teng, Tui> getter)
         : base(parameter)
      {
         _setter = setter;
         _getter = getter;
      }
      
      /// <summary>
      /// Constructs a proxy without value converters.
      /// </summary>
      public ParamProxy(IParameter parameter)
         : this(parameter, null, null)
      {
      }

      ///<summary>
      /// Allows a derived class to return a value in the type they want to
      /// put in a .format file and also return the value to put out in a 
      /// remote interface or on the user interface.
      ///</summary>
      public override object Value
      {
         get
         {
            // Without a getter the raw stored value is returned. With one, the stored value must
            // be a Tui or the cast throws.
            return _getter == null ? base.Value : _getter((Tui)_parameter.Value);
         }
         set
         {
            // Without a setter the value is stored as given. With one, the incoming value must be
            // a Teng, and the converted Tui is what the parameter receives.
            if (_setter == null)
               base.Value = value;
            else
                _parameter.Value = _setter((Teng)value);
         }
      }
   }
}
