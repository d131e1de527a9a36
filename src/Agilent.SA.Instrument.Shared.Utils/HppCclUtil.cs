using System;
using System.Linq;
using Agilent.SA.Utils;
using Agilent.SA.SystemInternal;
using Keysight.SA.Data;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using StringParameter = Keysight.Ccl.Api.UI.Scpi.StringParameter;
using Agilent.SA.InstInterfaces;

using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Agilent.SA.Instrument.Shared.Utils
{
    /// <summary>
    /// Provide HPPCCL layer helper function
    /// </summary>
    public sealed class HppCclUtil
    {
        #region Private Methods

        // private constructor, don't allow to instantiate this class object.
        private HppCclUtil()
        {
        }

        /// <summary>
        /// In HPP-CCL layer, we always regard a call back void function call as an action with a int index parameter
        /// So the heading chars of function name is "Action_". This func is only the declaration of this type of  
        /// callback function. Any instance of this function will have the heading part of its name as "Action_".
        ///  
        /// The same goes to a query callback function which returns a string type. The function name will be "Query_".
        /// <see cref="str_Delegate_int"/>
        /// </summary>
        public delegate string str_Delegate_int(int index);

        /// <summary>
        /// In HPP-CCL layer, we always regard a call back void function call as an action with a int index parameter
        /// So the heading chars of function name is "Action_". 
        /// </summary>
        public delegate void Delegate_int(int index);

        /// <summary>
        /// In HPP-CCL layer, we always regard a call back void function call as an action with no parameters
        /// So the heading chars of function name is "Action_". 
        /// </summary>
        public delegate void Delegate();

        /// <summary>
        /// In HPP-CCL layer, we always regard a call back void function call as an action with a int index and a string parameter
        /// So the heading chars of function name is "Action_". 
        /// </summary>
        public delegate void Delegate_int_string(int index, string data);

        /// <summary>
        /// In Vision9 (HPP-CCL layer), we always regard a call back void function call as an action with a int index and a int index2 parameter
        /// So the heading chars of function name is "Action_". 
        /// </summary>
        public delegate void Delegate_int_int(int index, int index2);

        /// <summary>
        /// In HPP-CCL layer, we always regard a call back void function call as an action with a int index and a string parameter
        /// So the heading chars of function name is "Action_". 
        /// </summary>
        public delegate void Delegate_int_int_string(int index1, int index2, string data);

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// In HPP-CCL layer, we normally use immediate action to support array changing (add/remove a element).
        /// By definition, the call back function is a void function with a int index parameter We always regard it 
        /// as an action operation. 
        /// </summary>
        /// <param name="function">The callback function</param>
        /// <returns>A "Add" Action SCPI</returns>
        public static ImmediateAction ImmediateActionArray(Delegate_int function)
        {
            // Marks the action as an array operation. Its single int method parameter matches the
            // Delegate_int callback signature.
            ImmediateAction action = new ImmediateAction();
            action.IsArray = true;
            action.CallbackDelegate = function;
            IntDataElement arrayIndex = new IntDataElement(1);
            action.MethodParameters = new Keysight.Ccl.Api.UI.DataElement[] { arrayIndex };
            return action;
        }

        /// <summary>
        /// Create two SCPIs (SCPI command and SCPI query) that have one array parameter of type string.
        /// Common parameter for both SCPI is an array index.
        /// When writing array of data, the first parameter is the SCPI index, and the second parameter
        /// is the data.
        /// </summary>
        /// <param name="cmdFunction">A call back command function</param>
        /// <param name="stringSize">The expected string size</param>
        /// <param name="scpiDefault">The Default string</param>
        /// <param name="index">record index</param>
        /// <param name="queryFunction">A call back query function</param>
        /// <param name="command">This write command</param>
        /// <param name="query">This query command</param>
        public static void StringParmArray(Delegate_int_string cmdFunction, int stringSize, string scpiDefault, NumericSuffixDataElement index,
            str_Delegate_int queryFunction, out ScpiCommand command, out ScpiQuery query)
        {
            // One StringDataElement backs both the command and the query, so both work on the same
            // value and constraint.
            StringDataElement stringDataElement = new StringDataElement(scpiDefault, 0, (NumericConstraint)stringSize);
            StringParameter stringParm = new StringParameter(stringDataElement);

            CommandUIAction cmdAction = new CommandUIAction(cmdFunction, null, index, stringDataElement);
            command = new ScpiCommand(new ScpiParameter[] { stringParm }, cmdAction);

            QueryUIAction queryAction = new QueryUIAction(queryFunction, stringDataElement, index);
            // The query takes no input parameters. stringParm is passed as its response parameter.
            query = new ScpiQuery(null, queryAction, new ScpiParameter[] { stringParm });
        }

        /// <summary>
        /// Clone a Parameter deeply
        /// </summary>
        /// <param name="parameter">The original parameter object</param>
        /// <returns>cloned</returns>
        public static IParameter CloneParameter(IParameter parameter)
        {
            // Only numeric parameters are cloned; anything else returns null. The first matching
            // interface wins, so a type implementing several of them gets only that branch's
            // fields.
            IParameter clone = null;

            if (parameter is INumericParameter)
            {
                INumericParameter theclone2 = null;
                INumericParameter clonesource2 = parameter as INumericParameter;

                if (clonesource2 is IAmplitudeParameter)
                {
                    IAmplitudeParameter clonesourceparameter = clonesource2 as IAmplitudeParameter;
                    IAmplitudeParameter newclone = new AmplitudeParameter();
                    newclone.Accuracy = clonesourceparameter.Accuracy;
                    newclone.InternalUnit = clonesourceparameter.InternalUnit;
                    newclone.Impedance = clonesourceparameter.Impedance;
                    newclone.AmplitudeUnit = clonesourceparameter.AmplitudeUnit;
                    theclone2 = newclone;
                }
                else if (clonesource2 is IFrequencyParameter)
                {
                    IFrequencyParameter clonesourceparameter = clonesource2 as IFrequencyParameter;
                    IFrequencyParameter newclone = new FrequencyParameter();
                    newclone.Accuracy = clonesourceparameter.Accuracy;
                    newclone.Precision = clonesourceparameter.Precision;
                    theclone2 = newclone;
                }
                else if (clonesource2 is IRelativeAmplitudeParameter)
                {
                    IRelativeAmplitudeParameter clonesourceparameter = clonesource2 as IRelativeAmplitudeParameter;
                    IRelativeAmplitudeParameter newclone = new RelativeAmplitudeParameter();
                    newclone.Accuracy = clonesourceparameter.Accuracy;
                    theclone2 = newclone;
                }
                else if (clonesource2 is ITimeFreqParameter)
                {
                    ITimeFreqParameter clonesourceparameter = clonesource2 as ITimeFreqParameter;
                    ITimeFreqParameter newclone = new TimeFreqParameter();
                    newclone.InternalUnit = clonesourceparameter.InternalUnit;
                    newclone.FormatString = clonesourceparameter.FormatString;
                    newclone.FrequencyAccuracy = clonesourceparameter.FrequencyAccuracy;
                    newclone.FrequencyPrecision = clonesourceparameter.FrequencyPrecision;
                    newclone.TimeAccuracy = clonesourceparameter.TimeAccuracy;
                    theclone2 = newclone;
                }
                else if (clonesource2 is IDoubleParameter)
                {
                    IDoubleParameter clonesourceparameter = clonesource2 as IDoubleParameter;
                    IDoubleParameter newclone = new DoubleParameter();
                    newclone.Accuracy = clonesourceparameter.Accuracy;
                    newclone.DynamicMax = clonesourceparameter.DynamicMax;
                    newclone.DynamicMin = clonesourceparameter.DynamicMin;
                    newclone.NanAllowed = clonesourceparameter.NanAllowed;
                    theclone2 = newclone;
                }
                else
                {
                    // not yet supportted
                    return null;
                }

                // Fields common to every numeric kind are copied after the type-specific ones.
                // Providers and the quantizer are assigned, not cloned.
                theclone2.MaxValue = clonesource2.MaxValue;
                theclone2.MinValue = clonesource2.MinValue;
                theclone2.RpgProvider = clonesource2.RpgProvider;
                theclone2.RpgTicksPerRevolution = clonesource2.RpgTicksPerRevolution;
                theclone2.StepProvider = clonesource2.StepProvider;
                theclone2.EntryQuantizer = clonesource2.EntryQuantizer;
                clone = theclone2;
            }
            else
            {
                // not yet supportted
                return null;
            }

            // Value is assigned last, once limits and the quantizer are already in place.
            clone.DefaultValue = parameter.DefaultValue;
            clone.DisplayName = parameter.DisplayName;
            clone.DisplayNameGetMethod = parameter.DisplayNameGetMethod;
            clone.FormatProvider = parameter.FormatProvider;
            clone.Value = parameter.Value;

            return clone;
        }

        /// <summary>
        /// index must be non-negative. An index past the end returns the last element: for [1,2,3],
        /// index 5 gives 3. An empty list returns the element type's default.
        /// </summary>
        public static double GetListValue(IListParameter lp, int index)
        {
            // Requires lp.Value.ToArray() to yield a double[]; otherwise the cast throws
            // InvalidCastException.
            double[] da = (double[])lp.Value.ToArray();
            if (da.Length > index)
            {
                return da[index];
            }
            else if (da.Length > 0)
            {
                return da[da.Length - 1];
            }
            else
            {
                return (double)lp.ElementType.DefaultValue;
            }
        }

        /// <summary>
        /// An index at or past the end inserts through InsertListValue, which appends. On a
        /// 3-element list, index 7 lands at position 3.
        /// </summary>
        public static void SetListValue(IListParameter lp, int index, double value)
        {
            double[] da = (double[])lp.Value.ToArray();
            if (da.Length <= index)
            {
                InsertListValue(lp, index, value);
            }
            else
            {
                da[index] = value;
                lp.Value = new ListValue(da);
            }
        }

        /// <summary>
        /// Does nothing when the list is already at MaxLength. An index past the end appends:
        /// [a,b,c] with index 1 gives [a,x,b,c], and with index 10 gives [a,b,c,x].
        /// </summary>
        public static void InsertListValue(IListParameter lp, int index, double value)
        {
            double[] da = (double[])lp.Value.ToArray();
            if (lp.MaxLength == da.Length)
            {
                // exceeds the limit
                return;
            }
            double[] dnew = new double[da.Length + 1];
            int i;
            // Stops at the smaller of index and length, so i ends at the actual insert position.
            for (i = 0; i < index && i < da.Length; i++)
            {
                dnew[i] = da[i];
            }
            dnew[i] = value;
            for (; i < da.Length; i++)
            {
                dnew[i + 1] = da[i];
            }
            lp.Value = new ListValue(dnew);
        }

        /// <summary>
        /// Does nothing when index is past the end. For [a,b,c], index 1 gives [a,c].
        /// </summary>
        public static void RemoveListValue(IListParameter lp, int index)
        {
            double[] da = (double[])lp.Value.ToArray();
            if (da.Length <= index)
            {
                return;
            }
            double[] dnew = new double[da.Length - 1];
            int i;
            for (i = 0; i < index && i < da.Length; i++)
            {
                dnew[i] = da[i];
            }
            // Skips the removed element; the rest shift down by one.
            i++;
            for (; i < da.Length; i++)
            {
                dnew[i - 1] = da[i];
            }
            lp.Value = new ListValue(dnew);
        }

        /// <summary>
        /// Moves one element and shifts the ones between toward the gap: [a,b,c,d] from 0 to 2
        /// gives [b,c,a,d], and from 3 to 1 gives [a,d,b,c]. Out-of-range indexes or from == to
        /// leave the list unchanged.
        /// </summary>
        public static void MoveListValue(IListParameter lp, int from, int to)
        {
            double[] da = (double[])lp.Value.ToArray();
            if (da.Length <= from || da.Length <= to)
            {
                return;
            }
            double fromvalue = da[from];

            int step = to > from ? 1 : -1;
            for (int i = from; i != to; i += step)
            {
                da[i] = da[i + step];
            }
            da[to] = fromvalue;
            lp.Value = new ListValue(da);
        }

        /// <summary>
        /// Get/resolve working dir and actual file name for CDF/HppCcl tools.
        /// - when tools were installed using msi, they reside in 32-bit program files. 
        ///   - CDF 3.7 and older were installed in 32-bit program files folder, 
        ///       directly located under CDF folder
        ///   - CDF 3.8 and newever were installed to CDF Tools subfolder under CDF
        /// - For files that are located in working dir, we want to use relative path, so we
        ///   we use relative path to main config path and Windows figures out the rest.
        ///   When calling tools literally, Windows has to work out working dir and parameters
        ///   are referenced relative to current dir.
        /// - tools need to be located in system path or need their full path; use cases:
        ///   - CDF 3.8 and newer colaboration with CDF viewer (no other option
        ///     because viewer calls CDF tools without path)
        ///   - Basic Interface and CDF viewer calling CDF and HppCcl tools
        ///     (32+64 bit combinations)
        /// - one cannot specify X64 target architecture in .Net and rely on Windows Wow64
        ///   switching because CDF tools are mixture of 32-bit and 64-bit and there is no
        ///   consistent way for our code to address that; Basic Interface would be
        ///   particularly tricky
        ///   
        /// Invocation cases and where does working dir comes from:
        /// - Basic Interface - calling cdfCheckOutLicense - working dir points to main Config file,
        ///   calling tools has to resolve working dir; we don't like that because it
        ///   causes CCL and HLS code to differ BUT at least it works with CDF 3.7 and
        ///   older and with 8.2 and older; it would stop working with scenario where CDF tools
        ///   would be referenced in path; this is minor enough that we don't need to code
        ///   access to CDF path (32-bit based) from our code (not supported interface).
        /// - CCL scenario - no customer exposed call to CDF tools (only locking which
        ///   presumes that tools are in path); this code does not help and it is irrelevant.
        /// - HLS scenario, Basic Interface (enforced decencies scenario) - calling hppcclTool -
        ///   working dir is related to the enforced decencies CDFManifest XML file
        /// - CDF Viewer - calling cdf tools or hppcclTool - order of tools change is based on user
        ///   location (user may changed askCdfToolsPath in CdfViewer.ini when needed)
        /// </summary>
        /// <param name="pi">ProcessStartInfo used to start Process</param>
        public static void GetHppCclToolsWorkingDir(ProcessStartInfo pi)
        {
            // Rewrites pi.FileName to a full path when it is a bare name or points into one of the
            // known tool folders. Otherwise pi is left as given.
            try
            {
                var dir = Path.GetDirectoryName(pi.FileName);
                // A directory outside the known tool folders is taken as deliberate and kept.
                if (!string.IsNullOrEmpty(dir) && !IsAnyHppCclToolsPath(dir))
                {
                    // FileName was explicitly set to desired path
                    //      or it was part of the dll call (e.g. ccl calls, working dir setting)
                    // HLS attempts to call "CDF Tools/badCDF.exe" which is not valid file name.
                    return;
                }

                // resolve to Viewer/HLS established process
                var fileName = Path.GetFileName(pi.FileName);
                // Adds ".exe" so that "tool" matches "tool.exe". The match against directory
                // entries ignores case.
                if (string.IsNullOrEmpty(Path.GetExtension(fileName)))
                {
                    fileName += ".exe";
                }
                // Folders are searched in HppCclToolsLocations order: HppCclTools, then CDF Tools,
                // then CDF\Bin. The first match wins.
                foreach (var loc in HppCclToolsLocations)
                {
                    if (Directory.Exists(loc))
                    {
                        var files = Directory.GetFiles(loc, "*.exe");
                        foreach (var path in files)
                        {
                            var name = Path.GetFileName(path);
                            if (fileName.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                            {
                                var full = Path.Combine(loc, name);
                                if (File.Exists(full))
                                {
                                    pi.FileName = full;
                                    // A caller-chosen working directory is kept so that relative
                                    // arguments still resolve. Only an empty value or one of the
                                    // tool folders is replaced.
                                    if (string.IsNullOrEmpty(pi.WorkingDirectory) || IsAnyHppCclToolsPath(pi.WorkingDirectory))
                                    {
                                        pi.WorkingDirectory = loc;
                                    }

                                    // When no folder holds the file, pi keeps its original
                                    // FileName and WorkingDirectory.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.PublishException(string.Format("{0}: Filename={1},Arguments={2},WorkingDirectory={3}", "GetHppCclToolsWorkingDir", pi.FileName, pi.Arguments, pi.WorkingDirectory), ex);
                // The start info is logged and the exception rethrown with its original stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Compares whole path strings, ignoring case but without normalising them, so a trailing
        /// separator or a relative form does not match.
        /// </summary>
        public static bool IsAnyHppCclToolsPath(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            foreach (var loc in HppCclToolsLocations)
            {
                if (value.Equals(loc, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// CDF installed tools (must be invoked using System.Diagnostics and full paths)
        /// </summary>
        private static readonly string CdfToolsLocation3_7 = Path.Combine(UserUtil.Get32BitProgramFilesPath(), @"Agilent\CDF Tools");
        private static readonly string CdfToolsLocationPre3_7 = Path.Combine(UserUtil.Get32BitProgramFilesPath(), @"Agilent\CDF\Bin");

        /// <summary>
        /// Our installed tools; HLS hacked CDFManifest.xml dependency that contains wrong path to our tools
        /// </summary>
        private static readonly string HppCllToolsLocation = Path.Combine(UserUtil.Get32BitProgramFilesPath(), @"Keysight\HppCclTools");

        /// <summary>
        /// Static initializers run in textual order. This array must stay below the three location
        /// fields, or it would capture nulls.
        /// </summary>
        private static readonly string[] HppCclToolsLocations = new string[]
        {
            HppCllToolsLocation,
            CdfToolsLocation3_7,
            CdfToolsLocationPre3_7,
        };

        #endregion Public Methods
    }
}
