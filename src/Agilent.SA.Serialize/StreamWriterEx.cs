using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Keysight.SA.InstConfInterfaces; 
using Agilent.SA.InstInterfaces;
namespace Agilent.SA.Serialize
{
    /// <summary>
    /// <remarks>To avoid the slow file access on removable drives, the StreamWriterEx class 
    /// enables writing into a local temp file before actually storing to the requested location.
    /// In addition, it also handles most the file I/O exceptions and reports by AgilentSA messaging 
    /// service.</remarks>
    /// </summary>
    public class StreamWriterEx : IDisposable
    {
        #region Global Flags
        string _requestedFileAbsPath;
        string _tempFileAbsPath;
        StreamWriter _sw;
        InstInterfaces.IMessageService _msgService;
        Boolean _succeeded = true;
        #endregion Global Flags

        /// <summary>
        /// Removable drives, and any path whose root matches no drive, are written through a temp
        /// file and copied to the requested path by Close. If the writer cannot be created, _sw
        /// stays null, the error is posted and every later Write, WriteLine and Close does nothing.
        /// </summary>
        public StreamWriterEx(string filePath)
        {
            _msgService = InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();
            _requestedFileAbsPath = Path.GetFullPath(filePath);
            if (IsFileAccessSlow(_requestedFileAbsPath))
            {
                _tempFileAbsPath = GetTempFilePath(_requestedFileAbsPath);
            }
            else
            {
                _tempFileAbsPath = _requestedFileAbsPath;
            }

            try
            {
                _sw = new StreamWriter(_tempFileAbsPath);
            }
            catch (Exception e)
            {
                _msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, e.Message);
                _succeeded = false;
            }
        }

        #region Public Method
        /// <summary>
        /// Dispose only closes the writer and never copies back, so output written through a temp
        /// file stays in the temp folder unless Close runs first.
        /// </summary>
        public void Dispose()
        {
            if (_sw != null)
            {
                _sw.Close();
                _sw.Dispose();
            }
        }

        public void Write(string value)
        {
            if (_sw != null)
            {
                try
                {
                    _sw.Write(value);
                }
                catch (Exception e)
                {
                    _msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, e.Message);
                    _succeeded = false;
                }
            }
        }

        public void Write(char value)
        {
            // Routed through the string overload so it gets the same null check and error
            // handling.
            Write(string.Format("{0}", value));
        }

        public void WriteLine(string value)
        {
            if (_sw != null)
            {
                try
                {
                    _sw.WriteLine(value);
                }
                catch (Exception e)
                {
                    _msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, e.Message);
                    _succeeded = false;
                }
            }
        }

        public void WriteLine(char value)
        {
            WriteLine(string.Format("{0}", value));
        }

        public void WriteLine()
        {
            WriteLine(string.Empty);
        }

        public void Close()
        {
            if (_sw != null)
            {
                try
                {
                    // Closing flushes buffered text, so it must come before the copy or the copied
                    // file would be incomplete.
                    _sw.Close();
                    // if there is a remap to a local temp file, now need to copy the file back to original destination
                    // before close it.
                    if (_tempFileAbsPath != _requestedFileAbsPath)
                    {
                        // staged beside the original first: a copy that fails leaves the original as it was
                        string stagedFileAbsPath = _requestedFileAbsPath + ".new";
                        File.Copy(_tempFileAbsPath, stagedFileAbsPath, true);
                        // The temp file is removed once its copy exists; from here on
                        // _tempFileAbsPath names the staged file.
                        File.Delete(_tempFileAbsPath);
                        _tempFileAbsPath = stagedFileAbsPath;
                        // File.Move does not overwrite an existing file, so the original is
                        // deleted first; if the move then fails, the new content exists only under
                        // the ".new" name and the error is posted.
                        if (File.Exists(_requestedFileAbsPath))
                        {
                            File.Delete(_requestedFileAbsPath);
                        }
                        File.Move(_tempFileAbsPath, _requestedFileAbsPath);
                    }
                }
                catch (Exception e)
                {
                    _msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, e.Message);
                    _succeeded = false;
                }
            }
        }

        /// <summary>
        /// Starts true and never returns to true once any step has failed, including temp-folder
        /// creation in the constructor.
        /// </summary>
        public Boolean IsSucceeded
        {
            get
            {
                return _succeeded;
            }
        }
        #endregion Public Method

        #region Private Method

        /// <summary>
        /// Determine if a drive is USB drive or not.
        /// The underlying assumption, is that USB == slow
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsFileAccessSlow(string filePath)
        {
            // From the constructor the path is already full; GetPathRoot of "E:\data\a.csv" is
            // "E:\", which is compared with drive names such as "E:\".
            string filepath = Path.GetFullPath(filePath);
            string root = Path.GetPathRoot(filepath);
            // Defaults to slow, so a root that matches no listed drive, such as a network share
            // path, also goes through the temp file.
            bool isSlow = true;
            DriveInfo[] dInfos = DriveInfo.GetDrives();
            foreach (var dInfo in dInfos)
            {
                if (root.StartsWith(dInfo.Name))
                {
                    isSlow = dInfo.DriveType == DriveType.Removable;
                    break;
                }
            }
            return isSlow;
        }

        /// <summary>
        /// Get the remap to temp file path, based on the requested file absolute path. 
        /// Enable creating temp folder if necessary.
        /// Please note that in this method, get a "tempPath" which is system user's temp folder 
        /// (typically, it is %userprofile%\appdata\local\temp). 
        /// Then, this method to return a file path (file location + alias name).
        /// </summary>
        /// <param name="filePath">Absolute file path of the target file, which would be mapped to.</param>
        /// <returns></returns>
        private string GetTempFilePath(string filePath)
        {
            string tempPath;
            try
            {
                tempPath = Path.GetTempPath();
            }
            catch (System.Exception)
            {
                // To handle exceptions due to security like:
                //     System.Security.SecurityException: Request failed.
                // It means that SA is not able to acquire the path to the temp. Go with the current directory.
                tempPath = System.Environment.CurrentDirectory;
            }

            if (!Directory.Exists(tempPath))
            {
                // GetTempPath does not guarantee the folder existence
                try
                {
                    Directory.CreateDirectory(tempPath);
                }
                catch (System.Exception e)
                {
                    // The path is still returned after this failure, so the constructor goes on to
                    // open the writer there.
                    _msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, e.Message);
                    _succeeded = false;
                }
            }

            // Build a different temp file path to avoid an overwrite 
            string filename = Path.GetFileName(filePath);

            // A displayable process configuration name goes in front, so different configuration
            // names give different temp files. Only the file name is used, not its folder: with
            // configuration "Cfg" and "D:\data\trace.csv" the temp file is
            // "tempResult_Cfg_trace.csv" in the temp folder.
            IxSAConfiguration sysConfig = InstInterfaces.InstrumentServiceProvider.GetService<IxSAConfiguration>();
            string NameConfig = "";
            if (sysConfig != null)
            {
                if (sysConfig.IsCurrentProcessConfigDisplayable == true)
                {
                    NameConfig = sysConfig.CurrentProcessConfigName;

                    if (!string.IsNullOrEmpty(NameConfig))
                    {
                        filename = NameConfig + "_" + filename;
                    }
                }
            }

            string tempfile = Path.Combine(tempPath, string.Format("tempResult_{0}", filename));
            return tempfile;
        }
        #endregion Private Method
   }

    #region Class-DataSetializerBase
    /// <summary>
    /// a base class for data samplers that provides default implementation of the interface
    /// </summary>
    [Serializable]
    public abstract class DataSerializerBase : IDataSerializer
    {
        /// <summary>
        /// implements export called on a sampler
        /// </summary>
        /// <param name="path">filename to export to</param>
        /// <param name="index">index of the export operation</param>
        /// <returns>true if successful</returns>
        protected abstract bool DoExport(string path, int index);

        /// <summary>
        /// implements import called on a sampler
        /// </summary>
        /// <param name="path">filename to export from</param>
        /// <param name="index">index of the import operation</param>
        /// <param name="warnings">Optional collection of warnings that occurred during import</param>
        /// <returns>true if successful</returns>
        protected abstract bool DoImport(string path, int index, List<IRecallWarning> warnings = null);

        /// <summary>
        /// fired when export, import operations occur
        /// </summary>
        public event DataSerializerEvent Exporting, Importing, Exported, Imported;

        #region Fields

        protected bool _importable = true;

        protected DataFileHeader _fileHeader = null;

        protected string _initialDirectory;

        protected string _fileNameFilter;

        /// <summary>
        /// prefix for the filename (usually data file type)
        /// </summary>
        protected string _filePrefix;

        /// <summary>
        /// extension
        /// </summary>
        protected string _fileExtension;

        protected string _lastDataPath = null;

        int _filterIndex = 1;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dataType"></param>
        public DataSerializerBase(Types.DataFileType dataType)
        {
            _fileHeader = new DataFileHeader(dataType);
        }

        public DataSerializerBase()
        {
            _fileHeader = new DataFileHeader();
        }
        #endregion

        #region Attributes
        private string GetOptions()
        {
            LicenseHandlerInterfaces.ILicenseHandler licenseHandler = LicenseHandlerInterfaces.LicenseHandlerHelper.GetLicenseHandler();

            if (licenseHandler != null)
            {
                string optionList = licenseHandler.GetHardwareOptionList(false);
                // Commas in the option list become spaces because the legacy header holds the
                // option list and format version on one line separated by a comma, and
                // ReadRestOfHeader splits that line on commas. For example "A,B,C" is written as
                // "A B C " with a trailing space; with no license handler a single space is
                // written.
                string[] options = optionList.Split(',');
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < options.Length; i++)
                {
                    builder.Append(options[i] + " ");
                }
                return builder.ToString();
            }
            else
            {
                return " ";
            }
        }
#endregion

        public void LoadData()
        {
            InstInterfaces.ISystemApplication systemService = 
                InstInterfaces.InstrumentServiceProvider.GetService<InstInterfaces.ISystemApplication>();

            string Version = "";
            string Model = "";

            if(systemService != null)
            {
                Version = systemService.FirmwareLevel;
                Model = systemService.Model;
            }

            _fileHeader.ModelNumber = Model;            
            _fileHeader.InstrumentVersion = Version;
            _fileHeader.OptionList = GetOptions();           
            // The format version is fixed at "01"; without a system service the model and firmware
            // level are written as empty strings.
            _fileHeader.FileFormatVersion = "01";
        }
        #region IDataSerializer

        public virtual bool IsImportable
        {
            get
            {
                return _importable;
            }
        }

        public virtual string InitialDirectory
        {
            get
            {
                return _initialDirectory;
            }
            set
            {
                _initialDirectory = value;
            }
        }

        public virtual string FileNameFilter
        {
            get
            {
                return _fileNameFilter;
            }
            set
            {
                _fileNameFilter = value;
            }
        }

        /// <summary>
        /// Allows Import File Name Filter to be different from Export File Name Filter
        /// 
        /// To be deprecated when above function is removed.
        /// </summary>
        /// <remarks>Assuming _importFileNameFilter is implemented in LegacyDataSerializer class _ImportLegacyFileNameFilter should also be moved to LegacyDataSerializer class during the deprecation; 
        /// unless it is used in some of other classes</remarks> 
        public virtual string ImportLegacyFileNameFilter
        {
            get
            {
                return _fileNameFilter;
            }
            set
            {
                // Writes the same field as FileNameFilter, so the two filters always hold the same
                // value.
                _fileNameFilter = value;
            }
        }

        public virtual string FilePrefix
        {
            get
            {
                return _filePrefix;
            }
            set
            {
                _filePrefix = value;
            }
        }

        public virtual string FileExtension
        {
            get
            {
                return _fileExtension;
            }
            set
            {
                _fileExtension = value;
            }
        }

        public virtual int FilterIndex
        {
            get
            {
                return _filterIndex;
            }
            set
            {
                _filterIndex = value;
            }
        }

        public virtual SerializerMode Mode { get; set; }

        public virtual int AutoFileNumber
        {
            get
            {
                // Reads the field directly, so a path whose folder has gone is not cleared here as
                // LastFilePath would do; with no path the number is 0.
                return GetNextFileNumber(_lastDataPath);
            }
        }

        public virtual DataFileHeader Header
        {
            get
            {
                return _fileHeader;
            }
        }

        public string AutoFilePrefix
        {
            get
            {
                // Falls back to _filePrefix only when there is no last path; a last name without a
                // numeric "_NNNN" tail is used whole.
                string prefix = GetPrefix(_lastDataPath);
                if (prefix == null)
                {
                    return _filePrefix;
                }
                else
                {
                    return prefix;
                }
            }
        }

        public string AutoFileDirectory
        {
            get
            {
                // With no last path the default folder is created on first read; _initialDirectory
                // must be set, since Path.Combine rejects null.
                if (_lastDataPath == null)
                {
                    string folder = Utils.SaveRecallHelper.GetPersonalFolder();
                    string prefFolder = System.IO.Path.Combine(folder , _initialDirectory);
                    if (!Directory.Exists(prefFolder))
                    {
                        Directory.CreateDirectory(prefFolder);
                    }
                    return prefFolder;
                }
                else
                {
                    return Path.GetDirectoryName(_lastDataPath);
                }
            }
        }

        /// <summary>
        /// The path of last file involved in Export() or Import()
        /// </summary>
        public virtual string LastFilePath
        {
            get 
            {
                // A stored path whose folder no longer exists is dropped, so auto naming falls
                // back to the default folder. A null path gives a null directory, which
                // Directory.Exists reports as missing, so null stays null.
                if ( !Directory.Exists(Path.GetDirectoryName(_lastDataPath))) 
                    _lastDataPath = null;
                return _lastDataPath;
            }
            set
            {
                _lastDataPath = value;
            }

        }

        /// <summary>
        /// Exporting fires before the extension check, so listeners see it even when the export is
        /// rejected; Exported fires only after DoExport returns true. Any exception, including one
        /// from a handler or DoExport, goes to ReportError and becomes false.
        /// </summary>
        public virtual bool Export(string path, int index)
        {
            try
            {
                if (Exporting != null)
                {
                    Exporting(this, index);
                }
                if (!CheckFileExtension(path))
                {
                    InstInterfaces.IMessageService msgService =
                        InstInterfaces.InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();
                    msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.FileNameError, 
                        Application.ApplicationResourceHelper.GetResourceManager(Application.ResourceCatalog.files.Common.CommonResources.UnexpectedFileExtension),
                        Application.ResourceCatalog.files.Common.CommonResources.UnexpectedFileExtension, 
                        GetValidFileExtensions(index, false));
                    return false;
                }

                path = GetAbsolutePath(path);
                if (!DoExport(path, index))
                {
                    return false;
                }
                if (Exported != null)
                {
                    Exported(this, index); 
                }
                return true;

            }
            catch (Exception ex)
            {
                ReportError("Export", path, index, ex);
                return false;
            }

        }

        /// <summary>
        /// Common support for writing the header for serializers.
        /// </summary>
        /// <param name="tw">Stream writer to write to</param>
        protected void WriteHeader(StreamWriter tw)
        {
            // The header is serialized from a copy, and DataHeaderStyle.xslt must sit in the
            // application base directory.
            DataFileHeader fileHeader = Header.Clone() as DataFileHeader;
            CsvTransform(fileHeader, tw, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataHeaderStyle.xslt"));
           
        }

        /// <summary>
        /// Writes the header as a of simple statements.
        /// </summary>
        /// <param name="tw">The stream writer to write to.</param>
        /// <param name="xml">True writes the Averaged Data Sampler  header as XML, false write the Averaged Data Sampler  header in legacy flat text format.</param>
        protected void WriteHeader(StreamWriter tw, bool xml)
        {
            // check to see if this data sampler should store in the header
            if (xml == true) // if true then store the header in the CSV
            {
                WriteHeader(tw);
            }
            else // write the header as a simple
            {
                // The legacy header is exactly five lines in this order, and ReadHeader reads them
                // back in the same order; adding, dropping or reordering a line here shifts every
                // later field on import. The version line reads like "1.0,M1".
                tw.WriteLine(_fileHeader.FileType);
                tw.WriteLine(_fileHeader.Description);
                tw.WriteLine(_fileHeader.Comment);
                tw.WriteLine(_fileHeader.InstrumentVersion + ',' + _fileHeader.ModelNumber);
                tw.WriteLine(_fileHeader.OptionList + ',' + _fileHeader.FileFormatVersion);
            }

        }

        /// <summary>
        /// Same order of events and error handling as Export, with warnings passed through to
        /// DoImport.
        /// </summary>
        public virtual bool Import(string path, int index, List<IRecallWarning> warnings = null)
        {
            try
            {
                if (Importing != null)
                {
                    Importing(this, index);
                }
                if (!CheckFileExtension(path))
                {
                    InstInterfaces.IMessageService msgService =
                        InstInterfaces.InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();
                    msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.FileNameError,
                        Application.ApplicationResourceHelper.GetResourceManager(Application.ResourceCatalog.files.Common.CommonResources.UnexpectedFileExtension),
                        Application.ResourceCatalog.files.Common.CommonResources.UnexpectedFileExtension, 
                        GetValidFileExtensions(index, true));
                    return false;
                }

                path = GetAbsolutePath(path);
                if (!DoImport(path, index, warnings))
                {
                    return false;
                }

                if (Imported != null)
                {
                    Imported(this, index);
                }
                return true;
            }
            catch (Exception ex)
            {
                ReportError("Import", path, index, ex);
                return false;
            }
        }

        public void PresetAutoFilenameInfo()
        {
            // Clearing the last path resets the auto prefix to _filePrefix, the auto number to 0
            // and the auto folder to the default.
            _lastDataPath = null;
        }
        #endregion
        #region  DataSerializer

        /// <summary>
        /// Common support for reading the rest of the header from the data serializer. 
        /// This method is called using either of the ReadHeader methods
        /// </summary>
        /// <param name="sr"></param>
        private void ReadRestOfHeader(System.IO.StreamReader sr)
        {
            // Needs four more lines in the stream, since ReadLine returns null at the end and Trim
            // would then throw. Quotes, spaces and tabs are stripped so a quoted CSV field reads
            // back as plain text.
            Header.Description = sr.ReadLine().Trim(new char[] { ' ', '\"', '\t' });
            Header.Comment = sr.ReadLine().Trim(new char[] { ' ', '\"', '\t' });

            string[] sa;
            // Split always returns at least one element, so InstrumentVersion is always set;
            // ModelNumber keeps its previous value when the line has no comma, and anything after
            // a second comma is ignored.
            sa = sr.ReadLine().Split(',');
            if (sa.Length >= 1)
                Header.InstrumentVersion = sa[0];
            if (sa.Length >= 2)
                Header.ModelNumber = sa[1];

            sa = sr.ReadLine().Split(',');
            if (sa.Length >= 1)
                Header.OptionList = sa[0];
            if (sa.Length >= 2)
                Header.FileFormatVersion = sa[1];
        }

        /// <summary>
        /// implementation of the ReadHeader method from IDataSerializer interface to help save time 
        /// and prevent repetitive code.
        /// </summary>
        /// <param name="sr"></param>
        protected void ReadHeader(System.IO.StreamReader sr)
        {
            Header.FileType = sr.ReadLine();
            ReadRestOfHeader(sr);
        }

        protected void ReadHeader(System.IO.StreamReader sr, Types.DataFileType ft)
        {
            // The file type comes from the caller, so only the four lines after it are read from
            // the stream.
            Header.FileType = ft.ToHeaderString();
            ReadRestOfHeader(sr);
        }

        public void CsvTransform(object target, System.IO.StreamWriter tw, string xsl)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
	            {
                    XmlSerializer xs = new XmlSerializer(target.GetType());
                    xs.Serialize(ms, target);
                    // Rewinds after serializing; XPathDocument reads from the current position and
                    // would otherwise find no XML.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    System.Xml.Xsl.XslCompiledTransform xsltc = new System.Xml.Xsl.XslCompiledTransform();
                    xsltc.Load(xsl);
                    System.Xml.XPath.XPathDocument document = new System.Xml.XPath.XPathDocument(ms);
                    System.Xml.XmlTextWriter writerText = new System.Xml.XmlTextWriter(tw);
                    xsltc.Transform(document.CreateNavigator(), null, writerText);
                }
            }
            catch (System.Exception e)
            {
                string msg = e.Message;
                // Rethrown with the original stack; Export catches it and reports it through
                // ReportError.
                throw;
            }
        }
        
        public virtual bool CheckFileExtension(string path)
        {
            if(_fileExtension == null)
            {
                return false;
            }
            // _fileExtension is expected without the dot, as "csv"; the comparison ignores case,
            // so "TRACE.CSV" passes. A null extension rejects every path, and a path that
            // Path.GetExtension refuses with ArgumentException counts as not matching.
            string extension = "."+_fileExtension.ToLower();
            try
            {
                return Path.GetExtension(path).ToLower() == extension;
            }
            catch(ArgumentException) 
            {
                return false;
            }
        }

        public virtual string FolderDirectory
        {
            get
            {
                string funcFolder = Utils.SaveRecallHelper.GetPersonalFolder();
                string result = Path.Combine(funcFolder, _initialDirectory);
                return result;
            }
        }

        public string GetAbsolutePath(string path)
        {
            string dir = FolderDirectory;

            // Path.Combine keeps a rooted path as it is; a relative name such as "a.csv" resolves
            // under the personal folder plus _initialDirectory.
            path = System.IO.Path.Combine(dir, path);
            return path;
        }

        public static string GetPrefix(string path)
        {
            if(path == null)
            {
                return null;
            }
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            if(name.Length <= 5)
            {
                return name;
            }
            string spliter =  name.Substring(name.Length - 5, 1);
            if(spliter != "_")
            {
                return name;
            }
            else
            {
                string strNumber = name.Substring(name.Length - 4);
                try
                {
                    //just checking if it is a valid number. if not the exception will jump off.
                    int number = Convert.ToInt32(strNumber);
                    string result = name.Substring(0, name.Length - 5);
                    return result;
                }
                catch
                {
                    return name;
                }
            }
        }

        public static int GetNextFileNumber(string path)
        {
            if (path == null)
            {
                return 0;
            }
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            if (name.Length <= 5)
            {
                return 0;
            }
            string spliter = name.Substring(name.Length - 5, 1);
            if (spliter != "_")
            {
                return 0;
            }
            else
            {
                string strNumber = name.Substring(name.Length - 4);
                try
                {
                    int number = Convert.ToInt32(strNumber);
                    return number + 1;
                }
                catch
                {
                    return 0;
                }
            }
        }

        protected bool CheckValidPath(string filename)
        {
            string dir = Path.GetDirectoryName(filename);
            if (!Directory.Exists(dir))
            {
                InstInterfaces.IMessageService msgService =
                        InstInterfaces.InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();
                msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, 
                    Application.ApplicationResourceHelper.GetResourceManager(Application.ResourceCatalog.files.Common.CommonResources.DirectoryNotFoundCommon),
                    Application.ResourceCatalog.files.Common.CommonResources.DirectoryNotFoundCommon, 
                    dir);
                return false;
            }
            return true;
        }
        #endregion   

        /// <summary>
        /// This method returns the supported formats by the serializer.
        /// Defined as virtual, this can be used by inherited classes to provide number of formats that it supports.
        /// This method is called internally by other classes to display file format related error messages 
        /// It is not exposed in the interface since it IExecutable does not accomodate String return types, in the serializer methods
        /// This method could not be overloaded, since overloading is not supported in interfaces
        /// </summary>
        /// <param name="index">0-based index of the format in case of multiple formats are supported</param>
        /// <param name="isImport">true when called for an import operation</param>
        /// <returns> format in string</returns>
        protected virtual string GetValidFileExtensions(int index, bool isImport)
        {
            // Accepts an extension with or without a leading dot; the result always has one.
            string supportedFormat = _fileExtension.ToLower();
            if (!supportedFormat.StartsWith("."))
            {
                supportedFormat = "." + supportedFormat;
            }
            return supportedFormat;
        }

        protected void ReportError(string methodName, string path, int index, Exception ex)
        {
            InstInterfaces.IMessageService messageService = InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();
            InstInterfaces.ISAResourceManagerFactory resourceManagerFactory =
            InstInterfaces.InstrumentServiceProvider.GetService<InstInterfaces.ISAResourceManagerFactory>();
            InstInterfaces.ISAResourceManager resourceManager = resourceManagerFactory.GetResourceManager("BaseInstrument");

            // Types are compared exactly rather than with is, so an IOException subclass other
            // than those listed lands in the last branch, which posts the same MassStorageError
            // with the message.
            Type exceptionType = ex.GetType();
            if (exceptionType == typeof(System.IO.FileNotFoundException))
            {
                string reportingFilepath = "";
                InstInterfaces.ISystemDataService sysData = InstrumentServiceProvider.GetService<InstInterfaces.ISystemDataService>();
                if (sysData != null)
                {
                    Keysight.SA.Data.IDataItem item = sysData.DataDictionary["Error Verbosity"] as Keysight.SA.Data.IDataItem;
                    Keysight.SA.Data.IBooleanParameter errorVerbosity = item as Keysight.SA.Data.IBooleanParameter;


                    if (errorVerbosity != null)
                    {
                        // The file path appears in the error only when the Error Verbosity setting
                        // is true; otherwise an empty string is posted.
                        reportingFilepath = (errorVerbosity.Value == true) ? path : "";
                    }
                }
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.FileNameNotFound, reportingFilepath);
            }
            else if (exceptionType == typeof(System.IO.DirectoryNotFoundException))
            {
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, resourceManager.GetResourceManager(
                                                                            "SaveRecall.DirectoryNotFound"), "SaveRecall.DirectoryNotFound");
            }
            else if (exceptionType == typeof(System.IO.PathTooLongException))
            {
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.FileNameError, resourceManager.GetResourceManager(
                                                                            "SaveRecall.NameTooLong"), "SaveRecall.NameTooLong");
            }
            else if (exceptionType == typeof(System.IO.IOException))
            {
                messageService.PostErrorMsg(
                    Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, ex.Message);
            }
            else if (exceptionType == typeof(System.InvalidOperationException))
            {
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.SettingsConflict, ex.Message);
            }
            else if (exceptionType == typeof(System.IO.InvalidDataException))
            {
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.InvalidFormat, ex.Message);
            }
            else if (exceptionType == typeof(System.UnauthorizedAccessException))
            {
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, resourceManager.GetResourceManager(
                                                                            "SaveRecall.AccessDenied"), "SaveRecall.AccessDenied", path);
            }
            else
            {
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.MassStorageError, ex.Message);
            }
        }

        #region Static Conversion
        public static string ConvertAntennaUnit(Agilent.SA.Types.AntennaUnit ant)
        {
            // These strings must match ConvertAntennaUnitString exactly for a round trip; any
            // other unit is written as "None", which reads back as None.
            switch (ant)
            {
                case Agilent.SA.Types.AntennaUnit.dBpT:
                    return @"dBpT";
                case Agilent.SA.Types.AntennaUnit.dBG:
                    return "dBG";
                case Agilent.SA.Types.AntennaUnit.dBuA_m:
                    return "dBuA/m";
                case Agilent.SA.Types.AntennaUnit.dBuV_m:
                    return "dBuV/m";
                case Agilent.SA.Types.AntennaUnit.dBuA:
                    return "dBuA";
                default:
                    return "None";
            }
        }

        public static Agilent.SA.Types.AntennaUnit ConvertAntennaUnitString(String ant)
        {
            // Matching is case-sensitive; any string not listed, "None" included, gives None.
            switch (ant)
            {
                case @"dBpT":
                    return Agilent.SA.Types.AntennaUnit.dBpT;
                case @"dBG":
                    return Agilent.SA.Types.AntennaUnit.dBG;
                case @"dBuA/m":
                    return Agilent.SA.Types.AntennaUnit.dBuA_m;
                case @"dBuV/m":
                    return Agilent.SA.Types.AntennaUnit.dBuV_m;
                case @"dBuA":
                    return Agilent.SA.Types.AntennaUnit.dBuA;
                default:
                    return Agilent.SA.Types.AntennaUnit.None;

            }
        }
        #endregion Static Conversion
    }
    #endregion
}
