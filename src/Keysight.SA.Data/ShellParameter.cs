using System;
using System.ComponentModel;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI;
using Agilent.SA.Utils;
using Keysight.SA.Data.CdfExtensions;

namespace Keysight.SA.Data
{
    /// <summary>
    /// Represents a SCPI parameter based class.
    /// </summary>
    [DesignerCategory("")]
    public class ShellParameter : Parameter<SASimpleUIAdapter>
    {
        #region Delegate definitions

        /// <summary>
        /// Creates a new SCPI parameter instance.
        /// </summary>
        /// <param name="thisParameter">
        /// Current Parameter instance.
        /// </param>
        /// <returns>
        /// Newly created ScpiParameter instance.
        /// </returns>
        public delegate ScpiParameter CreateScpiParameterDelegate(IParameter thisParameter);

        /// <summary>
        /// Creates a new SCPI query instance.
        /// </summary>
        /// <param name="scpiParameter">
        /// First parameter of the ScpiQuery instance.
        /// </param>
        /// <returns>
        /// Newly created ScpiQuery instance.
        /// </returns>
        public delegate ScpiQuery CreateScpiQueryDelegate(ScpiParameter scpiParameter);

        /// <summary>
        /// Creates a new SCPI command instance.
        /// </summary>
        /// <param name="scpiParameter">
        /// Second parameter of the SCPI command.
        /// </param>
        /// <returns>
        /// Newly created SCPI command instance.
        /// </returns>
        public delegate SAScpiCommand CreateScpiCommandDelegate(ScpiParameter scpiParameter);

        /// <summary>
        /// Creates a general SCPI query instance.
        /// </summary>
        /// <param name="scpiParameter">
        /// First parameter of the SCPI query instance.
        /// </param>
        /// <param name="queryParameters">
        /// Rest of the parameters of the SCPI query instance.
        /// </param>
        /// <returns>
        /// Newly created SCPI query instance.
        /// </returns>
        public delegate ScpiQuery CreateGeneralScpiQueryDelegate(
            ScpiParameter scpiParameter, object[] queryParameters);

        /// <summary>
        /// Creates a new SCPI command instance.
        /// </summary>
        /// <param name="scpiParameter">
        /// Second parameter of the SCPI command.
        /// </param>
        /// <param name="commandParameters">
        /// Rest of the parameters of the SCPI command.
        /// </param>
        /// <returns>
        /// Newly created SCPI command instance.
        /// </returns>
        public delegate SAScpiCommand CreateGeneralScpiCommandDelegate(
            ScpiParameter scpiParameter, object[] commandParameters);

        #endregion

        #region Private member variables
        /// <summary>
        /// Factories for the SCPI objects, filled in by the constructors or later through the
        /// properties. Each is invoked without a null check, so any path that reaches it needs it
        /// assigned.
        /// </summary>
        private CreateScpiParameterDelegate m_scpiParameterDelegate;
        private CreateScpiQueryDelegate m_scpiQueryDelegate;
        private CreateScpiCommandDelegate m_scpiCommandDelegate;
        private CreateGeneralScpiQueryDelegate m_generalScpiQueryDelegate;
        private CreateGeneralScpiCommandDelegate m_generalScpiCommandDelegate;
        /// <summary>
        /// Non-null only from the general-query constructor, and that is what makes
        /// OnCreateScpiQuery use the general query delegate.
        /// </summary>
        private object[] m_queryParameters = null;
        /// <summary>
        /// Shared by all instances and advanced by every constructor except the parameterless one,
        /// so generated keys get a distinct numeric suffix within the process.
        /// </summary>
        private static int count = 0;
        #endregion

        #region Property definitions
        /// <summary>
        /// Gets/sets the set scpi parameter delgate method.
        /// </summary>
        public CreateScpiParameterDelegate ScpiParameterDelegate
        {
            get { return m_scpiParameterDelegate; }
            set { m_scpiParameterDelegate = value; }
        }

        /// <summary>
        /// Gets/sets the scpi query delegate method.
        /// </summary>
        public CreateScpiQueryDelegate ScpiQueryDelegate
        {
            get { return m_scpiQueryDelegate; }
            set { m_scpiQueryDelegate = value; }
        }

        /// <summary>
        /// Gets/sets the set scpi command delegate method.
        /// </summary>
        public CreateScpiCommandDelegate ScpiCommandDelegate
        {
            get { return m_scpiCommandDelegate; }
            set { m_scpiCommandDelegate = value; }
        }

        /// <summary>
        /// Gets/sets the set scpi query delegate method.
        /// </summary>
        public CreateGeneralScpiQueryDelegate GeneralScpiQueryDelegate
        {
            get { return m_generalScpiQueryDelegate; }
            set { m_generalScpiQueryDelegate = value; }
        }

        /// <summary>
        /// Gets/sets the general set scpi command delegate method.
        /// </summary>
        public CreateGeneralScpiCommandDelegate GeneralScpiCommandDelegate
        {
            get { return m_generalScpiCommandDelegate; }
            set { m_generalScpiCommandDelegate = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Parameterless constructor.
        /// </summary>
        public ShellParameter() : base(new SAIntDataElement())
        {
        }

        /// <summary>
        /// Constructor for the Scpi class
        /// </summary>
        /// <param name="scpiParameterDelegate">
        /// Method delegate to create SetScpiParameter.
        /// </param>
        /// <param name="scpiQueryDelegate">
        /// Method delegate to create Scpi Query.
        /// </param>
        /// <param name="dataElement">
        /// Dataelement supported by ScpiParameter.
        /// </param>
        public ShellParameter(CreateScpiParameterDelegate scpiParameterDelegate,
            CreateScpiQueryDelegate scpiQueryDelegate, SADataElement dataElement) : base(new SAIntDataElement())
        {
            // Adding to a null delegate field gives just the passed delegate. A null argument
            // leaves the field null, and the later invocation throws NullReferenceException.
            m_scpiParameterDelegate += scpiParameterDelegate;
            m_scpiQueryDelegate += scpiQueryDelegate;
            // Concatenation calls dataElement.ToString(); a null element adds nothing, so the key
            // becomes "ShellParam" plus the count, for example "ShellParam4".
            Key = "ShellParam" + dataElement + count;
            count++;
        }

            /// <summary>
        /// Constructor for the Scpi class
        /// </summary>
        /// <param name="scpiQueryDelegate">
        /// Method delegate to create Scpi Query.
        /// </param>
        /// <param name="dataElement">
        /// Dataelement supported by ScpiParameter.
        /// </param>
        public ShellParameter(CreateScpiQueryDelegate scpiQueryDelegate, SADataElement dataElement = null) : base(new SAIntDataElement())
        {
            // This constructor takes no parameter factory, so the query and command factories
            // always receive a null scpiParameter.
            m_scpiParameterDelegate += this.CreateNullScpiParameter;
            m_scpiQueryDelegate += scpiQueryDelegate;
            // A missing element is named explicitly; with count 0 the key is
            // "ShellParamNoDataElement0".
            string dataElementName = (dataElement == null ? "NoDataElement" : dataElement.ToString());
            Key = "ShellParam" + dataElementName + count;
            count++;
        }

        /// <summary>
        /// Constructor for the Scpi class
        /// </summary>
        /// <param name="scpiQueryDelegate">
        /// Method delegate to create Scpi Query.
        /// </param>
        /// <param name="scpiCommandDelegate">
        /// Method delegate to create Scpi Set Command.
        /// </param>
        /// <param name="dataElement">
        /// Dataelement supported by ScpiParameter.
        /// </param>
        public ShellParameter(CreateScpiQueryDelegate scpiQueryDelegate, 
            CreateScpiCommandDelegate scpiCommandDelegate, SADataElement dataElement)
            : base(new SAIntDataElement())
        {
            m_scpiParameterDelegate += this.CreateNullScpiParameter;
            m_scpiQueryDelegate += scpiQueryDelegate;
            m_scpiCommandDelegate += scpiCommandDelegate;
            string dataElementName = (dataElement == null ? "NoDataElement" : dataElement.ToString());
            Key = "ShellParam" + dataElementName + count;
            count++;
        }

        /// <summary>
        /// Constructor for the Scpi class
        /// </summary>
        /// <param name="key">
        /// The key for the Parameter
        /// </param>
        /// <param name="scpiQueryDelegate">
        /// Method delegate to create Scpi Query.
        /// </param>
        /// <param name="scpiCommandDelegate">
        /// Method delegate to create Scpi Set Command.
        /// </param>
        /// <param name="dataElement">
        /// Dataelement supported by ScpiParameter.
        /// </param>
        public ShellParameter(string key, CreateScpiQueryDelegate scpiQueryDelegate,
            CreateScpiCommandDelegate scpiCommandDelegate, SADataElement dataElement)
            : base(new SAIntDataElement())
        {
            m_scpiParameterDelegate += this.CreateNullScpiParameter;
            m_scpiQueryDelegate += scpiQueryDelegate;
            m_scpiCommandDelegate += scpiCommandDelegate;
            this.Key = key;
            // The count advances even though the caller's key is used, so numbering of later
            // generated keys stays consistent.
            count++;
        }

        /// <summary>
        /// Constructor for the General Scpi class.
        /// </summary>
        /// <param name="generalScpiQueryDelegate">
        /// Method delegate to create Scpi Query with varying number of parameters.
        /// </param>
        /// <param name="queryParameters">
        /// SCPI query parameters.
        /// </param>
        /// <param name="dataElement">
        /// Dataelement supported by ScpiParameter.
        /// </param>
        public ShellParameter(CreateGeneralScpiQueryDelegate generalScpiQueryDelegate,
            object[] queryParameters, SADataElement dataElement) : base(new SAIntDataElement())
        {
            m_scpiParameterDelegate += this.CreateNullScpiParameter;
            // Setting this routes OnCreateScpiQuery to the general delegate. If queryParameters is
            // null, queries fall back to m_scpiQueryDelegate, which this constructor does not set.
            m_queryParameters = queryParameters;
            m_generalScpiQueryDelegate += generalScpiQueryDelegate;
            Key = "ShellParam" + dataElement + count;
            count++;
        }

        #endregion

        #region Public and protected methods

        /// <summary>
        /// Decreases the parameter value based in UI.
        /// </summary>
        public override void StepDown()
        {
        }

        /// <summary>
        /// Creates null scpiParameter to be used as the first paramter for its scpi query and command.
        /// </summary>
        /// <param name="p">
        /// Agilent.SA.Data.Parameter that needs a ScpiParameter
        /// </param>
        /// <returns>
        /// null
        /// </returns>
        private ScpiParameter CreateNullScpiParameter(IParameter p)
        {
            // Returns null by design: it stands in as the parameter factory when the SCPI query or
            // command needs no ScpiParameter.
            return null;
        }

        /// <summary>
        /// Increases the parameter value based in UI.
        /// </summary>
        public override void StepUp()
        {
        }

        /// <summary>
        /// Provides the Scpi Parameter used in the query and command argument list
        /// </summary>
        /// <returns>
        /// The ScpiParameter
        /// </returns>
        protected override ScpiParameter OnCreateScpiParameter()
        {
            // The parameterless constructor assigns no delegates, so ScpiParameterDelegate must be
            // set before this runs.
            return m_scpiParameterDelegate(this);
        }

        /// <summary>
        /// Provides the Scpi Query
        /// </summary>
        /// <param name="scpiParameter">
        /// Dataelement supported by ScpiParameter.
        /// </param>
        /// <returns>
        /// The SCPI Query
        /// </returns>
        protected override ScpiQuery OnCreateScpiQuery(ScpiParameter scpiParameter)
        {
            // A null parameter array selects the plain query factory, and a non-null one selects
            // the general factory with the stored arguments.
            if (m_queryParameters == null)
            {
                return m_scpiQueryDelegate(scpiParameter);
            }
            else
            {
                return m_generalScpiQueryDelegate(scpiParameter, m_queryParameters);
            }
        }

        /// <summary>
        /// Provides the Scpi Command.
        /// </summary>
        /// <param name="scpiParameter">
        /// Dataelement supported by ScpiParameter.
        /// </param>
        /// <returns>
        /// The SCPI command
        /// </returns>
        protected override SAScpiCommand OnCreateScpiCommand(ScpiParameter scpiParameter)
        {
            // Only the two constructors that take a command factory assign this. Other instances
            // need ScpiCommandDelegate set before a command is created.
            return m_scpiCommandDelegate(scpiParameter);
        }

        #endregion
    }
}
