/*
 * Saves and recalls instrument state as a Hashtable, using the binary or SOAP formatter. The
 * target can be a caller's stream, a file path, or a numbered register file under
 * RegistersDirectory. Every Save and Recall overload takes one shared static lock, and the
 * file-based overloads run with the thread culture set to en-US. Save first stamps the table with
 * model, firmware and option strings, and a file-based Recall reads these back into RecalledInfo.
 * Deserialization goes through BwDeserializationBinder, which remaps renamed types and rejects any
 * type outside a fixed set.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.SystemInternal;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Keysight.Ccl.Api;

namespace Agilent.SA.Serialize
{
    public class SerializeService
    {
        /// <summary>
        /// Header of the last file read by Recall(string) or Recall(int, string). It is shared by
        /// all callers, replaced on each such recall, and left untouched by Recall(Stream).
        /// </summary>
        private static RecalledEventArgs _recalledInfo;
        /// <summary>
        /// Every Save and Recall overload locks on this object, so only one save or recall runs at
        /// a time across all threads.
        /// </summary>
        private static object myLock = new object();
        /// <summary>
        /// Valid register indexes run from 0 to NumOfRegisters - 1, which is 0 to 127 at this
        /// value. The field is public and writable, so changing it changes the range that both
        /// file-name builders accept.
        /// </summary>
        public static int NumOfRegisters = 128;
        /// <summary>
        /// Base folder for register files; the default "." resolves against the process's current
        /// directory.
        /// </summary>
        public static string RegistersDirectory = ".";

        /// <summary>
        /// Info level turns on the context string and the inside-lock timer in Save; Verbose also
        /// adds the outside-lock timer.
        /// </summary>
        private static TraceSwitch _debugSwitch =
            new DiagTraceSwitch("SerializeService", "Control debug output verbosity for the serialization service");

        public static RecalledEventArgs RecalledInfo
        {
            get
            {
                return _recalledInfo;
            }
        }

        /// <summary>
        /// Asks the service provider on every read; the value is not cached.
        /// </summary>
        public static string Model
        {
            get
            {
                ISystemApplication sys = InstrumentServiceProvider.GetService<ISystemApplication>();
                return sys.Model;
            }
        }

        /// <summary>
        /// An empty firmware level is replaced by a fixed fallback string; a null level is not
        /// equal to "", so null is returned as it is.
        /// </summary>
        public static string FirmwareVersion
        {
            get
            {
                ISystemApplication sys = InstrumentServiceProvider.GetService<ISystemApplication>();
                string tmpFirmVer = sys.FirmwareLevel;
                if (tmpFirmVer != "")
                    return tmpFirmVer;
                return "A.01.51";
            }
        }

        /// <summary>
        /// Turns the comma-separated hardware option list into a space-separated one with a
        /// trailing space, so "A,B" becomes "A B ". Returns null when no license handler is
        /// available.
        /// </summary>
        public static string Options
        {
            get
            {
                ILicenseHandler lic = LicenseHandlerHelper.GetLicenseHandler();
                if (lic != null)
                {
                    string opts = lic.GetHardwareOptionList(false);
                    string[] hwopts = opts.Split(new char[] { ',' });
                    StringBuilder sbHWopts = new StringBuilder();
                    for (int i = 0; i < hwopts.Length; i++)
                    {
                        sbHWopts.Append(hwopts[i] + " ");
                    }
                    return sbHWopts.ToString();
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Overwrites these three keys in the caller's own table, so the table passed to Save is
        /// changed and every saved file carries them.
        /// </summary>
        public static void AddSystemInfo(Hashtable table)
        {
            table["Model"] = Model;
            table["FirmwareVersion"] = FirmwareVersion;
            table["Options"] = Options;
        }

        /// <summary>
        /// Keys missing from an older file fall back to an empty model, empty options and a fixed
        /// firmware string.
        /// </summary>
        private static void GetRecalledInfo(Hashtable data)
        {
            string model = "";
            string firmver = "A.01.00";
            string options = "";
            if (data.Contains("Model"))
                model = (string)data["Model"];
            if (data.Contains("FirmwareVersion"))
                firmver = (string)data["FirmwareVersion"];
            if (data.Contains("Options"))
                options = (string)data["Options"];
            _recalledInfo = new RecalledEventArgs(model, firmver, options);
        }

        /// <summary>
        /// Throws on any error and never closes the stream, which stays owned by the caller; the
        /// thread culture is not changed here.
        /// </summary>
        public static void Save(Hashtable data, Stream stream, FileType ftype)
        {
            lock (myLock)
            {
                AddSystemInfo(data);

                // A FileType other than Binary or Soap writes nothing, but the stream is still
                // flushed.
                switch (ftype)
                {
                    case FileType.Binary:
                        {
                            BinaryFormatter formatter = new BinaryFormatter();
                            // Simple assembly style does not require an exact assembly version
                            // match on deserialization, so files can be read by builds with other
                            // assembly versions.
                            formatter.AssemblyFormat =
                                System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                            formatter.Serialize(stream, data);
                        }
                        break;
                    case FileType.Soap:
                        {
                            SoapFormatter formatter = new SoapFormatter();
                           formatter.AssemblyFormat =
                                System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                            formatter.Serialize(stream, data);
                        }
                        break;
                }
                stream.Flush();
            }
        }

        /// <summary>
        /// Returns true only after the file is written and closed. Access, serialization,
        /// invalid-operation and I/O errors are reported and return false; any other exception is
        /// rethrown.
        /// </summary>
        public static bool Save(Hashtable data, string url, FileType ftype)
        {
            bool rValue = false;
            // The culture is switched for the whole call and restored in finally, so
            // culture-dependent code run during serialization sees en-US whatever the caller's
            // culture is.
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // Verbose implies Info for a TraceSwitch, so whenever the outside timer is created,
            // this context is non-null.
            string context = _debugSwitch.TraceInfo
              ? string.Format("SerializeService.Save({0}, {1})", url, ftype)
              : null;
            DiagRuntimeIntervalTimer outsideLockTimer = null, insideLockTimer = null;
            // This timer starts before the lock, so it includes any time spent waiting for another
            // save or recall; the inside timer measures only the locked work.
            if (_debugSwitch.TraceVerbose)
                outsideLockTimer = new DiagRuntimeIntervalTimer(
                  context, DiagRuntimeCategory.RnR, TraceLevel.Info, "outside lock");
            try
            {
                lock (myLock)
                {
                    if (_debugSwitch.TraceInfo)
                        insideLockTimer = new DiagRuntimeIntervalTimer(
                          context, DiagRuntimeCategory.RnR, TraceLevel.Info, "inside lock");
                    AddSystemInfo(data);

                    // Creates a missing parent folder, so a new register directory need not exist
                    // beforehand.
                    if (!Directory.Exists(Path.GetDirectoryName(url)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(url));
                    }

                    // FileMode.Create truncates an existing file; the using block closes the file
                    // even when serialization throws.
                    using (FileStream stream = File.Open(url, FileMode.Create))
                    {
                        switch (ftype)
                        {
                            case FileType.Binary:
                                {
                                    BinaryFormatter formatter = new BinaryFormatter();
                                    formatter.AssemblyFormat =
                                        System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                                    formatter.Serialize(stream, data);
                                }
                                break;
                            case FileType.Soap:
                                {
                                    SoapFormatter formatter = new SoapFormatter();
                                    formatter.AssemblyFormat =
                                        System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                                    formatter.Serialize(stream, data);
                                }
                                break;
                        }
                        stream.Flush();
                    }

                    // Stopped and cleared on success, so the finally block does not stop it a
                    // second time.
                    if (insideLockTimer != null)
                    {
                        insideLockTimer.Stop();
                        insideLockTimer = null;
                    }
                    rValue = true;
                }
            }
            catch (UnauthorizedAccessException ua)
            {
                // An access denial is posted as FileProtected when a message service exists and is
                // only logged otherwise; the method then returns false.
                IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                if (msgService != null)
                    msgService.PostErrorMsg(ScpiStatusNumber.FileProtected, url);
                else
                    MessageLogger.Instance.Publish("SerializeService.Save(): " + ua.GetType().ToString() + ": %1",
                                                   EventLogEntryType.Error, ua.Message);
            }
            catch (SerializationException se)
            {
                // Unlike the access case, this and the next two failures are always logged,
                // whether or not the error was posted.
                IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                if (msgService!= null)
                    msgService.PostErrorMsg(ScpiStatusNumber.MassStorageReadError, url);
                MessageLogger.Instance.Publish("SerializeService.Save(): " + se.GetType().ToString() + ": %1",
                                               EventLogEntryType.Error, se.Message + Environment.NewLine + se.StackTrace);
            }
            catch (InvalidOperationException ioe)
            {
                IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                if (msgService != null)
                    msgService.PostErrorMsg(ScpiStatusNumber.InablityGainingAccessToMassStorage, url);
                MessageLogger.Instance.Publish("SerializeService.Save(): " + ioe.GetType().ToString() + ": %1",
                                               EventLogEntryType.Error, ioe.Message + Environment.NewLine + ioe.StackTrace);
            }
            catch (IOException ioe)
            {
                // Other I/O failures are reported with the same FileProtected status as an access
                // denial.
                IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                if (msgService != null)
                    msgService.PostErrorMsg(ScpiStatusNumber.FileProtected, url);
                MessageLogger.Instance.Publish("SerializeService.Save(): " + ioe.GetType().ToString() + ": %1",
                                               EventLogEntryType.Error, ioe.Message + Environment.NewLine + ioe.StackTrace);
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are traced, logged and rethrown; the finally block still
                // stops the timers and restores the culture.
                Trace.WriteLine(ex.GetType().ToString(), "SerializeService.Save");
                Trace.WriteLine(ex.Message, "SerializeService.Save");
                Trace.WriteLine(ex.StackTrace, "SerializeService.Save");
                MessageLogger.Instance.Publish("SerializeService.Save(): " + ex.GetType().ToString() + ": %1",
                                               EventLogEntryType.Error, ex.Message + Environment.NewLine + ex.StackTrace);
                throw;
            }
            finally
            {
                if (insideLockTimer != null)
                    insideLockTimer.Stop();
                if (outsideLockTimer != null)
                    outsideLockTimer.Stop();
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
            return (rValue);
        }

        /// <summary>
        /// Register saves are always binary; for example, register 5 with suffix ".state" writes
        /// Register005.state under RegistersDirectory.
        /// </summary>
        public static void Save(Hashtable data, int register, string suffix)
        {
            Save(data, ConvertRegisterIndexToFileName(register, suffix), FileType.Binary);
        }

        /// <summary>
        /// Returns null when the file does not exist (after posting FileNotFound), on access or
        /// serialization errors, or when the content is not a Hashtable. Other exceptions are
        /// rethrown.
        /// </summary>
        public static Hashtable Recall(string url)
        {
            lock (myLock)
            {
                CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                Hashtable table = null;

                try
                {
                    // The extension is lowercased, so ".XML" also selects the SOAP formatter.
                    var ext = Path.GetExtension(url).ToLower();

                    if (File.Exists(url))
                    {
                        using (FileStream stream = File.OpenRead(url))
                        {
                            switch (ext)
                            {
                                // These labels share the default branch, so every extension except
                                // ".xml" is read with the binary formatter.
                                case ".bin":
                                case ".state":
                                case ".trace":
                                case ".mask":
                                case ".fps":
                                case ".evms":
                                default:
                                {
                                    BinaryFormatter formatter = new BinaryFormatter();
                                    formatter.Binder = new BwDeserializationBinder();
                                    table = formatter.Deserialize(stream) as Hashtable;
                                    // Each successful file read replaces RecalledInfo with the
                                    // header stored in that file.
                                    GetRecalledInfo(table);
                                    break;
                                }
                                case ".xml":
                                {
                                    SoapFormatter formatter = new SoapFormatter();
                                    formatter.Binder = new BwDeserializationBinder();
                                    table = formatter.Deserialize(stream) as Hashtable;
                                    GetRecalledInfo(table);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                        if (msgService != null)
                            msgService.PostErrorMsg(ScpiStatusNumber.FileNotFound, url);
                        else
                            MessageLogger.Instance.Publish("SerializeService.Recall(): File Not Found: %1",
                                                           EventLogEntryType.Error, url);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                    if (msgService != null)
                        msgService.PostErrorMsg(ScpiStatusNumber.FileProtected, url);
                    else
                        MessageLogger.Instance.Publish("SerializeService.Recall(): UnauthorizedAccessException: %1",
                                                       EventLogEntryType.Error, ex.Message);
                }
                catch (SerializationException ex)
                {
                    Type type = ex.GetType();
                    Trace.WriteLine(type.ToString(), "SerializeService.Recall");
                    Trace.WriteLine(ex.Message, "SerializeService.Recall");
                    Trace.WriteLine(ex.StackTrace, "SerializeService.Recall");

                    IMessageService msgService = InstrumentServiceProvider.GetService<IMessageService>();
                    if (msgService != null)
                        msgService.PostErrorMsg(ScpiStatusNumber.MassStorageReadError, url);
                    else
                        MessageLogger.Instance.Publish("SerializeService.Recall(): SerializationException: %1",
                                                       EventLogEntryType.Error, ex.Message);
                }
                catch (Exception ex)
                {
                    Type type = ex.GetType();
                    Trace.WriteLine(type.ToString(), "SerializeService.Recall");
                    Trace.WriteLine(ex.Message, "SerializeService.Recall");
                    Trace.WriteLine(ex.StackTrace, "SerializeService.Recall");
                    throw;
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = oldCulture;
                }
                Thread.CurrentThread.CurrentCulture = oldCulture;
                return table;
            }
        }

        /// <summary>
        /// The suffix decides the formatter through its extension; for example, ".xml" is read as
        /// SOAP and ".state" as binary.
        /// </summary>
        public static Hashtable Recall(int register, string suffix)
        {
            return Recall(ConvertRegisterIndexToFileName(register, suffix));
        }

        /// <summary>
        /// Always uses the binary formatter, leaves RecalledInfo unchanged, and rethrows every
        /// exception after tracing it; the stream stays open and owned by the caller.
        /// </summary>
        public static Hashtable Recall(Stream stream)
        {
            lock (myLock)
            {
                CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                Hashtable table = null;
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new BwDeserializationBinder();
                    table = formatter.Deserialize(stream) as Hashtable;
                }
                catch (Exception ex)
                {
                    Type type = ex.GetType();
                    Trace.WriteLine(type.ToString(), "SerializeService.Recall");
                    Trace.WriteLine(ex.Message, "SerializeService.Recall");
                    Trace.WriteLine(ex.StackTrace, "SerializeService.Recall");
                    throw;
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = oldCulture;
                }

                Thread.CurrentThread.CurrentCulture = oldCulture;
                return table;
            }
        }

        /// <summary>
        /// Zero-pads the index to three digits; for example, index 7 with suffix ".state" gives
        /// Register007.state inside RegistersDirectory. An index outside 0 to NumOfRegisters - 1
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static string ConvertRegisterIndexToFileName(int registerIndex, string suffix)
        {
            if (registerIndex < 0 || registerIndex >= NumOfRegisters)
            {
                throw new ArgumentOutOfRangeException("registerIndex", registerIndex,
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "The register index must be between 0 and {0}.",
                                                                    NumOfRegisters - 1));
            }
            return Path.Combine(RegistersDirectory,
                                string.Format(CultureInfo.InvariantCulture, "Register{0:000}" + suffix, registerIndex));
        }

        /// <summary>
        /// Same range check as the register file name, but with a RegisterHeader prefix; for
        /// example, index 12 with ".xml" gives RegisterHeader012.xml.
        /// </summary>
        public static string ConvertRegisterIndexToFileNameForHeaderInfo(int registerIndex, string suffix)
        {
            if (registerIndex < 0 || registerIndex >= NumOfRegisters)
            {
                throw new ArgumentOutOfRangeException("registerIndex", registerIndex,
                                                      string.Format(CultureInfo.InvariantCulture,
                                                                    "The register index must be between 0 and {0}.",
                                                                    NumOfRegisters - 1));
            }
            return Path.Combine(RegistersDirectory,
                                string.Format(CultureInfo.InvariantCulture,
                                              "RegisterHeader{0:000}" + suffix, registerIndex));
        }
    }

    /// <summary>
    /// Used for every Recall. It remaps types from renamed assemblies and namespaces, and throws
    /// SerializationException for any type that IsStateType does not accept.
    /// </summary>
    internal sealed class BwDeserializationBinder : System.Runtime.Serialization.SerializationBinder
    {
        // the framework's types that state and trace files hold, besides primitives, enums and arrays;
        // the project's own types are those of its Agilent and Keysight namespaces
        private static readonly Type[] _frameworkTypes =
            { typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan),
              typeof(Hashtable), typeof(ArrayList), typeof(System.Collections.Generic.List<>) };

        /// <summary>
        /// Holds only the current call's remap result; it is reset at the start of each BindToType
        /// call.
        /// </summary>
        private Type _typeToDeserialize = null;

        // bin files are very old and the graph classes have been renamed
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The original names are kept for the debug message and for the fallback type lookup,
            // because the branches below rewrite assemblyName.
            var aName = assemblyName;
            var tName = typeName;
            _typeToDeserialize = null;

            // The first two branches swap the whole assembly name and keep the type name. The
            // third keeps the assembly and changes the namespace prefix, for example
            // Agilent.SA.Data.X to Keysight.SA.Data.X. Replace rewrites every occurrence, so
            // generic arguments in the old namespace change too.
            if (assemblyName == "Agilent.SA.MAC.Sem")
            {
                assemblyName = assemblyName.Replace("Agilent.SA.MAC.Sem", "MeasScience");
                _typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            }
            else if (assemblyName == "ListSweepMeasurement")
            {
                assemblyName = assemblyName.Replace("ListSweepMeasurement", "MeasCore");
                _typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            }
            else if (typeName.StartsWith("Agilent.SA.Data"))
            {
                // remap old Agilent assembly/Agilent type to new Keysight type

                // convert Agilent.SA.Data.xxx to Keysight.SA.Data.xxx
                var modifiedTypeName = typeName.Replace("Agilent.SA.Data", "Keysight.SA.Data");
                _typeToDeserialize = Type.GetType(String.Format("{0}, {1}", modifiedTypeName, assemblyName));
            }

            // Debug.WriteLine is compiled only into DEBUG builds, so release builds log nothing
            // here.
            if (_typeToDeserialize != null)
                Debug.WriteLine("{0}.BindToType() remapped{1}    From: {2}, {3}{1}      To: {4}, {5}",
                    _typeToDeserialize.FullName, Environment.NewLine,
                    aName, tName,
                    _typeToDeserialize.Assembly.ToString(), _typeToDeserialize.FullName);
            
            // any other type is refused; one that is admitted and not remapped binds as it is
            if (!IsStateType(_typeToDeserialize ?? Type.GetType(String.Format("{0}, {1}", tName, aName))))
                throw new SerializationException(String.Format("{0}, {1} is not a type of a state or trace file", tName, aName));
            // If a remapped name cannot be resolved, _typeToDeserialize stays null and the check
            // above falls back to the original names. When those pass, null is returned and the
            // formatter loads the original type.
            return (_typeToDeserialize);
        }

        /// <summary>
        /// Arrays are judged by their element type, and generic types by every argument and their
        /// definition. For example, List&lt;string&gt; passes through List&lt;&gt;, but
        /// Dictionary&lt;string, int&gt; and Nullable&lt;int&gt; fail because their definitions are
        /// not listed. Unresolved types (null) fail.
        /// </summary>
        private static bool IsStateType(Type type)
        {
            if (type == null)
                return false;
            if (type.HasElementType)
                return IsStateType(type.GetElementType());
            if (type.IsGenericType && !type.GetGenericArguments().All(IsStateType))
                return false;
            return type.IsPrimitive || type.IsEnum
                || _frameworkTypes.Contains(type.IsGenericType ? type.GetGenericTypeDefinition() : type)
                || type.FullName.StartsWith("Agilent.") || type.FullName.StartsWith("Keysight.");
        }
    }
}
