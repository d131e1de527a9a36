using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Xml;           // used to read the config file
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;


namespace Agilent.SA.SystemInternal
{
    /// <summary>
    /// Resource manager for getting SA instrument resource messages.
    /// </summary>
    /// <remarks>
    /// Resource messages are broken down by "module". Modules will typically get
    /// the messages form their resource files. However, if some modules
    /// do not currently have resources files, the SAResourceManager
    /// class will fall back to the old ("classic") way of getting
    /// messages from the SA_Error.resx.
    /// </remarks>
    public class SAResourceManager : ISAResourceManager
    {
        /// <summary>
        /// Represents resource manager info. The resource manager
        /// available for a particular mod may be shared by multiple
        /// classes and keys.
        /// </summary>
        private class SAResourceManagerInfo
        {
            private ResourceManager m_resourceManager;
            private string m_prefixToRemove;

            /// <summary>
            /// Initializes a new instance of the <see cref="SAResourceManagerInfo"/> class
            /// which represents resource manager info. The resource manager
            /// available for a particular mod may be shared by multiple
            /// classes and keys.
            /// </summary>
            /// <param name='rm'>Resource Manager.</param>
            /// <param name='prefixToRemove'>
            /// An optional prefix to remove from the name before the resource manager
            /// lookup. If this was not done, the resource manager
            /// would fail to find the resource name for a given string.
            /// </param>
            public SAResourceManagerInfo(ResourceManager rm, string prefixToRemove = null)
            {
                m_resourceManager = rm;
                m_prefixToRemove = prefixToRemove;
            }

            /// <summary>
            /// Gets a value indicating whether to remove a prefix from the name before lookup.
            /// </summary>
            public bool RemovePrefix
            {
                // A null or empty prefix means no stripping. Classic managers are always built
                // this way.
                get { return !string.IsNullOrEmpty(m_prefixToRemove); }
            }

            /// <summary>
            /// Gets the prefix to remove before doing resource manager lookup, if <see cref="RemovePrefix"/> is true.
            /// </summary>
            public string PrefixToRemove
            {
                get { return m_prefixToRemove; }
            }

            /// <summary>
            /// Gets the resource manager.
            /// </summary>
            public ResourceManager ResMgr
            {
                get { return m_resourceManager; }
            }
        }

        /// <summary>
        /// Defines an ErrorIdRange.
        /// </summary>
        public class ErrorIdRange
        {
            /// <summary>
            /// Error Name.
            /// </summary>
            public String Name;
            /// <summary>
            /// The min error max value.
            /// </summary>
            public short Min;
            /// <summary>
            /// The max error max value.
            /// </summary>
            public short Max;

            /// <summary>
            /// Constructor.
            /// </summary>
            public ErrorIdRange()
            {
            }
        }

        /// <summary>
        /// Debugger trace switch which controls tracing output from the <see cref="SAResourceManager"/>.
        /// </summary>
        /// <remarks>
        /// TraceEvent levels map as follows:
        /// Off - No trace messages.
        /// Error (1) - Prints errors to output
        /// Warning (2) - Prints errors and warnings
        /// Info (3) - Prints errors, warnings, and informational messages.
        /// Verbose (4) -  Prints all error, warnings, information, and debug event messages.
        /// </remarks>
        public static TraceSwitch DebugSwitch
        {
            get { return m_debugSwitch; }
        }

        private static TraceSwitch m_debugSwitch = new DiagTraceSwitch("SAResourceManager", "Control debug output verbosity for SAResourceManager classes");
        
        // Dictionary to hold available resource managers.
        private Dictionary<string,SAResourceManagerInfo> m_ResourceManagers = new Dictionary<string,SAResourceManagerInfo>();
        /// <summary>
        /// Loaded once in the constructor. It is scanned by the reflection lookup and supplies the
        /// assembly name for the classic base name.
        /// </summary>
        private System.Reflection.Assembly m_Assembly;

        // Internal variables.
        private string m_ResourceFileName = string.Empty;
        /// <summary>
        /// Used as the mod for any message id outside every range.
        /// </summary>
        private string m_CommonErrorFileName = string.Empty;       // may be empty string.

        /// <summary>
        /// Holds ErrorIdRange entries with inclusive Min and Max. It is read under a lock on this
        /// same instance.
        /// </summary>
        private ArrayList m_ErrorIdRanges = new ArrayList();	    // may be empty array.

        // Common error format string.
        private string m_ErrorIdFormatStringForPositive = "{0:00000}";
        /// <summary>
        /// In this custom format the '-' is a literal placed before the zero-padded digits. Ids of
        /// more than five digits are not truncated: 32767 gives "32767".
        /// </summary>
        private string m_ErrorIdFormatStringForNegative = "{0:-00000}";


        /// <summary>
        /// Initializes a new instance of the <see cref="SAResourceManager"/> class.
        /// </summary>
        /// <param name="resourceFileName">Path of the assembly holding the resources.</param>
        /// <exception cref="System.Exception">The resource file name is empty.</exception>
        public SAResourceManager(string resourceFileName)
        { 
            
            //Check if resourceFileName is empty string
            if (resourceFileName.Equals(""))
            {
                // Only the empty string is rejected here. A null name throws
                // NullReferenceException from Equals instead.
                throw new System.Exception("Invalid a resource file name");
            }

            //try assembly load
			try
			{
				// Load failures such as FileNotFoundException or BadImageFormatException
				// propagate, so no instance is created without an assembly.
				m_Assembly = Assembly.LoadFrom(resourceFileName);
			}
			catch(Exception)
			{
				throw;
			}
            
            m_ResourceFileName = resourceFileName;
        }

        #region Interface_Method

            /// <summary>
            /// Gets the message string. No format applied.
            /// </summary>
            /// <param name='messageId'>The messageId. This is widely used, across bitHandler, instManager, SSVReceiver and more).</param>
            /// <remarks>
            /// MessageIds (also widely called error numbers) are largely used for PublishData calls.
            /// </remarks>
            public string GetMessage(Int16 messageId)
            {
                // Get key from MessageID.
                string key = GetKeyFromMessageId(messageId);

                // Get resource name from key.
                string mod = GetModFromMessageId(messageId);

                try{
				    return GetMessage(key, mod);
				   }catch(Exception) {throw;};
            }

            /// <summary>
            /// Gets the message string. No format applied.
            /// </summary>
            public string GetMessage(Int16 messageId, CultureInfo ci)
            {
                // Get key from MessageID.
                string key = GetKeyFromMessageId(messageId);

                // Get resource name from key.
                string mod = GetModFromMessageId(messageId);

                try{
				    return GetMessage(key, mod, ci);
				   }catch(Exception) {throw;};
            }

            /// <summary>
            /// Gets the message string. No format applied.
            /// </summary>
            /// <param name='key'>The key.</param>
            /// <remarks>
            /// The key is typically a fully specified name like "PhysicsAnalysisResources.VIdealsMismatch"
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned string is fully resolved and does not take any format arguments.
            /// </remarks>
            public string GetMessage(string key)
            {
                // Get resource name from key.
                string mod = GetModFromKey(key);
		
                try{
				    // Inside this class a string second argument binds to the private (key,
				    // modename) overload. Outside it, GetMessage("k", "x") binds to the params
				    // overload and treats "x" as a format argument.
				    return GetMessage(key, mod);
				   }catch(Exception) {throw;};
            }

            /// <summary>
            /// Gets the message string. No format applied.
            /// </summary>
            /// <param name='enumKey'>The enum key.</param>
            /// <remarks>
            /// The enum key is typically something like "PhysicsAnalysisResources.VIdealsMismatch".
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned string is fully resolved and does not take any format arguments.
            /// </remarks>
            public string GetMessageWithEnum(object enumKey)
            {
                string mod;
                string key;
                        
                // The mod comes from the enum's own type name, not from its value, so every value
                // of one enum shares one manager.
                GetModAndKeyFromEnumKey(enumKey, out mod, out key);

                try{
				    return GetMessage(key, mod);
				   }catch(Exception) {throw;};
            }

        

            /// <summary>
            /// Gets the formatted message string.
            /// </summary>
            /// <param name='key'>The key.</param>
            /// <param name='list'>The formatting arguments.</param>
            /// <remarks>
            /// The key is typically a fully specified name like "PhysicsAnalysisResources.VIdealsMismatch"
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned string is fully resolved and takes the string as a formatted string.
            /// </remarks>
            public string GetMessage(string key, params object[] list)
            {
		        string errMsg = "";

		        try 
		        {
			        // Get message string from the ResourceManager.
			        string message = GetMessage(key);

			        //  Apply format.
                    errMsg = String.Format(message, list);
		        }
		        catch(Exception)
		        {
			        throw;
		        }


		        return errMsg;
            }
            
            /// <summary>
            /// Gets the formatted message string.
            /// </summary>
            /// <param name='enumKey'>The enum key.</param>
            /// <param name='list'>The formatting arguments.</param>
            /// <remarks>
            /// The enum key is typically something like "PhysicsAnalysisResources.VIdealsMismatch".
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned string is fully resolved and takes the string as a formatted string.
            /// </remarks>
            public string GetMessageWithEnum(object enumKey, params object[] list)
            {
		        string errMsg = "";

		        try 
		        {
			        // Get message string from the ResourceManager.
			        string message = GetMessageWithEnum(enumKey);

			        //  Apply format.
			        errMsg = String.Format(message, list);

		        }
		        catch(Exception)
		        {
			        throw;
		        }


		        return errMsg;
            }

            /// <summary>
            /// Gets the message string. No format applied.
            /// </summary>
            /// <param name='key'>The key.</param>
            /// <param name='ci'>The ci.</param>
            /// <remarks>
            /// The key is typically a fully specified name like "PhysicsAnalysisResources.VIdealsMismatch"
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned string is fully resolved and does not take any format arguments.
            /// </remarks>
            public string GetMessage(string key, CultureInfo ci)
            {
                // Get resource name from key.
                string mod = GetModFromKey(key);
		
			    try{
				return GetMessage(key, mod, ci);
			   }catch(Exception) {throw;};
            }

            /// <summary>
            /// Gets the message string. No format applied.
            /// </summary>
            public string GetMessageWithEnum(object enumKey, CultureInfo ci)
            {
                string mod;
                string key;
                        
                GetModAndKeyFromEnumKey(enumKey, out mod, out key);

                try{
				    return GetMessage(key, mod, ci);
				   }catch(Exception) {throw;};
            }

            /// <summary>
            /// Gets the fully formatted message string.
            /// </summary>
            /// <param name='key'>The key.</param>
            /// <param name='ci'>The ci.</param>
            /// <param name='list'>The arguments to compute the formatted message.</param>
            /// <remarks>
            /// The key is typically a fully specified name like "PhysicsAnalysisResources.VIdealsMismatch"
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned string is fully resolved and takes the string as a formatted string.
            /// </remarks>
            public string GetMessage(string key, CultureInfo ci, params object[] list)
            {
		        string errMsg = "";

		        try 
		        {
			        // Get message string from the ResourceManager.
			        string message = GetMessage(key, ci);

                    // Set current threads culture info.
                    CultureInfo tmpCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    // String.Format without a provider uses the thread's CurrentCulture, so the
                    // culture is swapped just for the format call and restored in finally, even
                    // when formatting throws. A null ci makes this setter throw
                    // ArgumentNullException. By then the message itself was already looked up with
                    // the thread's default.
                    System.Threading.Thread.CurrentThread.CurrentCulture = ci;
			        
                    try
                    {
                        //  Apply format.
                        errMsg = String.Format(message, list);
                    }
                    finally
                    {
                        // Restore current threads culture info.
                        System.Threading.Thread.CurrentThread.CurrentCulture = tmpCulture;
                    }

		        }
		        catch(Exception)
		        {
			        throw;
		        }


		        return errMsg;
            }

            /// <summary>
            /// Gets the formatted message string.
            /// </summary>
            /// <param name='enumKey'>The enum key.</param>
            /// <param name='ci'>The ci.</param>
            /// <param name='list'>The formatting arguments.</param>
            /// <remarks>
            /// The enum key is typically something like "PhysicsAnalysisResources.VIdealsMismatch".
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned string is fully resolved and takes the string as a formatted string.
            /// </remarks>
            public string GetMessageWithEnum(object enumKey, CultureInfo ci, params object[] list)
            {
		        string errMsg = "";

		        try 
		        {
			        // Get message string from the ResourceManager.
			        string message = GetMessageWithEnum(enumKey, ci);

                    // Set current threads culture info.
                    CultureInfo tmpCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    // Same temporary culture swap as the key overload, restored in finally.
                    System.Threading.Thread.CurrentThread.CurrentCulture = ci;
			        
                    try
                    {
                        //  Apply format.
                        errMsg = String.Format(message, list);
                    }
                    finally
                    {
                        // Restore current threads culture info.
                        System.Threading.Thread.CurrentThread.CurrentCulture = tmpCulture;
                    }

		        }
		        catch(Exception)
		        {
			        throw;
		        }


		        return errMsg;
            }


            /// <summary>
            /// Gets an object for the given key
            /// </summary>
            /// <param name='key'>The key.</param>
            /// <remarks>
            /// The key is typically a fully specified name like "PhysicsAnalysisResources.VidealMismatch"
            /// This corresponds to "PhysicsAnalysisResources.resx" in the Resources\files directory.
            /// The returned object is fully resolved and does not take any format arguments.
            /// </remarks>
            public object GetObject(string key)
            {
                // Get resource name from key.
                string mod = GetModFromKey(key);
		
			    try{
				    return GetObject(key, mod);
				   }catch(Exception) {throw;};

            }

            /// <summary>
            /// Gets an object.
            /// </summary>
            /// <param name='enumKey'>The enum key.</param>
            public object GetObjectWithEnum(object enumKey)
            {
                string mod;
                string key;
                        
                GetModAndKeyFromEnumKey(enumKey, out mod, out key);

                try{
				    return GetObject(key, mod);
				   }catch(Exception) {throw;};
            }

            /// <summary>
            /// Gets the object.
            /// </summary>
            /// <param name='key'>The key.</param>
            /// <param name='ci'>The ci.</param>
            public object GetObject(string key, CultureInfo ci)
            {
                // Get resource name from key.
                string mod = GetModFromKey(key);
		        
			    try{
				    return GetObject(key, mod, ci);
				   }catch(Exception) {throw;};
                
            }

            /// <summary>
            /// Gets the object.
            /// </summary>
            /// <param name='enumKey'>The enum key.</param>
            /// <param name='ci'>The ci.</param>
            public object GetObjectWithEnum(object enumKey, CultureInfo ci)
            {
                string mod;
                string key;
                        
                GetModAndKeyFromEnumKey(enumKey, out mod, out key);

                try{
				    return GetObject(key, mod, ci);
				   }catch(Exception) {throw;};
            }

            /// <summary>
            /// Gets a ResourceManager which contains Error resource for specified key.
            /// </summary>
            /// <param name='key'>The key.</param>
            /// <returns>The resource manager.</returns>
            public ResourceManager GetResourceManager(string key)
            {
                // Get resource name from key.
                string mod = GetModFromKey(key);
                // Resolving the manager also loads and caches it for the mod. A key with no dot
                // throws before any lookup.
                SAResourceManagerInfo info = GetResourceManagerFromModename(mod);
                return info.ResMgr;
            }

            /// <summary>
            /// Gets the resource manager from enum.
            /// </summary>
            /// <param name='enumKey'>The enum key.</param>
            public ResourceManager GetResourceManagerFromEnum(object enumKey)
            {
                string mod;
                string key;
                        
                GetModAndKeyFromEnumKey(enumKey, out mod, out key);

                SAResourceManagerInfo info = GetResourceManagerFromModename(mod);
                return info.ResMgr;
            }

            /// <summary>
            /// Gets the resource manager.
            /// </summary>
            /// <param name='messageId'>The message id.</param>
            public ResourceManager GetResourceManager(Int16 messageId)
            {
                // Get resource name from message id.
                string mod = GetModFromMessageId(messageId);
                SAResourceManagerInfo info = GetResourceManagerFromModename(mod);
                return info.ResMgr;
            }

            /// <summary>
            /// Gets the key from message id.
            /// </summary>
            /// <param name='messageId'>The message id.</param>
            public string GetKeyFromMessageId(Int16 messageId)
            {
                //Get key from messageid
                string key;
                
                if(messageId < 0)
                {
                    // Negation is done in int and then cast back to short. -42 becomes 42 and
                    // formats as "-00042". short.MinValue (-32768) has no positive short, so the
                    // cast wraps it back to -32768 and the value formatted is still negative.
                    messageId = (short)(-1*messageId);
                    key = String.Format(m_ErrorIdFormatStringForNegative,messageId);
                }
                else
                {
                    key = String.Format(m_ErrorIdFormatStringForPositive,messageId);
                }

                return key;

                }   
            #endregion // Interface_Method
        
        #region Internal_Method

			/// <summary>
			/// Gets the message string without format.
			/// </summary>
			/// <param name='key'></param>
			/// <param name='modename'></param>
			private string GetMessage(string key, string modename)
			{
				// Looks up with the thread's CurrentCulture, not CurrentUICulture. Because ci is
				// always passed explicitly, ResourceManager never falls back to the UI culture
				// here.
				return GetMessage( key,  modename,  Thread.CurrentThread.CurrentCulture);
			}

			/// <summary>
			/// Gets the message string in the given culture.
			/// </summary>
			/// <param name='key'></param>
			/// <param name='modename'></param>
			/// <param name='ci'></param>
			private string GetMessage(string key, string modename, CultureInfo ci)
			{
				// Get resource manager from resource name
				SAResourceManagerInfo info = null;
				try
				{
					info = GetResourceManagerFromModename(modename);
				}
				catch (Exception)
				{
					throw;
				}
			   
                // StartsWith(string) compares using the current culture. Keys that lack the prefix
                // are passed through whole, so a message id key like "00042" is looked up
                // unchanged even for a prefixed manager.
                if ( info.RemovePrefix && key.StartsWith(info.PrefixToRemove))
                {
                    key = key.Substring(info.PrefixToRemove.Length);
                }

                // Return an error message from resource
                return info.ResMgr.GetString(key,ci); 
			}

			/// <summary>
			/// Gets an object.
			/// </summary>
			/// <param name='key'></param>
			/// <param name='modename'></param>
			private object GetObject(string key, string modename)
			{
				// Like the string lookup, this uses CurrentCulture rather than CurrentUICulture.
				return GetObject( key,  modename,  Thread.CurrentThread.CurrentCulture);
			}

			/// <summary>
			/// Gets an object in the given culture.
			/// </summary>
			/// <param name='key'></param>
			/// <param name='modename'></param>
			/// <param name='ci'></param>
			private object GetObject(string key, string modename, CultureInfo ci)
			{
				// Get resource manager from resource name
				SAResourceManagerInfo info = null;
				try
				{
					info = GetResourceManagerFromModename(modename);

				}
				catch (Exception)
				{
					throw;
				}


			    if (info.RemovePrefix && key.StartsWith(info.PrefixToRemove))
			    {
			        key = key.Substring(info.PrefixToRemove.Length);
			    }

                // Return an object from resource
                return info.ResMgr.GetObject(key, ci);  
			}
            
            /// <summary>
            /// Searches the resource managers available for the given modename.
            /// </summary>
            /// <param name="modename">The module name to get a resource message file for.</param>
        private SAResourceManagerInfo GetResourceManagerFromModename(string modename)
			{
                SAResourceManagerInfo manager = null;

            // lock the class while we check/update our dictionary (we can get called from multi-threaded calls)
            lock (m_ResourceManagers)
			{
				// Searches the resource managers available for the given modename
                if (m_ResourceManagers.ContainsKey(modename) == false )
				{
					//
					// we are loading the resource manager for the first time
					//

                    string resname = modename + "Resources";
                    ResourceManager resourceManager = null;
                    bool managerAvailable = false;

					//
					// Attempt to a use reflection to get the resource manager.
					//
					// This will work when the resources are being located in a file
					// nested one level below the file path root. It won't work when nested
					// two levels down (which is static accessor limitation - inner classes must
					// have access to the outer class variables in java/C#).
					//
					// The following mimics a ResourceManager.GetResourceManager call (static accessor).
					try
                {
                        // GetTypes can throw ReflectionTypeLoadException if some types fail to
                        // load. The outer catch swallows it and leaves managerAvailable false, so
                        // the classic lookup runs.
                        System.Type[] typeArray = m_Assembly.GetTypes();
                        foreach (Type t in typeArray)
					    {
                            // The class name is matched without regard to case and in any
                            // namespace. The first matching type whose accessor returns a non-null
                            // manager wins.
                            if ( t.IsClass &&
							     t.Name.Equals(resname, StringComparison.InvariantCultureIgnoreCase))
						    {
								// Find the static accessor "get_ResourceManager".
                                MethodInfo mi = t.GetMethod("get_ResourceManager");
								// Should be specified in resource file:
								//		Access Modifier - Internal
								//		Code Generation - Static Properties
								//		Access to Resources - internal
								if (   mi.IsPublic  
									&& mi.IsStatic
									&& mi.ReturnType == typeof(ResourceManager) )
							    {
								    // A failing Invoke (usually a TargetInvocationException) only
								    // skips this type, unlike a missing accessor, which ends the
								    // whole scan.
								    try
								    {
                                        // Attempt to get a resource manager out of the resource file (.resources.dll)
                                        resourceManager = mi.Invoke(null, null) as ResourceManager;

                                        // If it's not null, and we have the right kind of info, then create it.
                                        if (resourceManager != null)
									    {
                                            // Stores the prefix mod + "." because entries read
                                            // through a static accessor are named without it. With
                                            // mod "Bit", the key "Bit.NoSignal" is looked up as
                                            // "NoSignal". Classic managers get no prefix and see
                                            // the full key.
                                            manager = new SAResourceManagerInfo(resourceManager, modename + ".");

                                            managerAvailable = true;
                                            //
                                            // we obtained a resource manager, so record this fact for future lookups.
                                            //
                                            m_ResourceManagers.Add(modename, manager);
											    // Leaving right after Add keeps this method to a
											    // single Add for the mod. A second Add with the same
											    // key would throw.
											    break; //out of foreach loop
									    }
                                    }
								    catch
								    {
									    // mi.Invoke with null parameter for static method; should cause
									    // a NullReferenceException if it fails.
									    continue; //to next item in foreach loop
								    }
							    }
						    }
					    }
					}
					catch
					{
						//ignore exception, since this approach doesn't work when nested two deep.
					}


					//
					// The following does a classic-style lookup to find the resource manager. 
					//
					if (managerAvailable == false)
					{
                        // Create a name for resource manager object in classic-style mod.file.path.
                        string resMgrFile = string.Format("{0}.files.{1}.{2}", m_Assembly.GetName().Name, modename, resname);

                        // Create a resource manager which is specified mod.
                        try
                        {
                            // The ResourceManager constructor does not check that the resources
                            // exist. A wrong base name such as
                            // "SAResources.files.Bit.BitResources" only surfaces later as a
                            // MissingManifestResourceException from GetString or GetObject. The
                            // manager is cached either way, so reflection is not retried for this
                            // mod.
                            resourceManager = new ResourceManager(resMgrFile, m_Assembly);
                            manager = new SAResourceManagerInfo(resourceManager);
                            m_ResourceManagers.Add(modename, manager);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
				}
				      

                //
                // the resource manager already exists - just return it
                //
                else {
                    // Entries are never removed. A mod keeps the manager it first resolved to for
                    // the life of this object, including the classic fallback.
                    manager = m_ResourceManagers[modename];
                }
            }// lock

            return manager;
       }
            /// <summary>
            /// Gets the mod from key.
            /// </summary>
            /// <param name='key'></param>
            private string GetModFromKey(string key)
            {
                //
                // Spilit key to find resource name
                //

                char[] delimiterChars = { '.' };
                string[] words = key.Split(delimiterChars);
                int WordsNum = words.Length;

                string lastword = words[WordsNum - 1];

                int startIndexOflastWord =  key.LastIndexOf(lastword);
                
                // The mod is everything before the last dot, so "Bit.NoSignal" gives "Bit" and
                // "A.B.C" gives "A.B". A key with no dot has itself as its last word at index 0,
                // so Substring(0, -1) throws ArgumentOutOfRangeException.
                string mod = key.Substring(0,startIndexOflastWord-1);
                return mod;
            }

            /// <summary>
            /// Gets the mod from enum key.
            /// </summary>
            /// <param name='enumKey'></param>
            /// <param name='mod'></param>
            /// <param name='key'></param>
            private void GetModAndKeyFromEnumKey(object enumKey, out string mod, out string key)
            {
                char[] delimiterChars = { '.', '+' };
                // Type names of nested types use '+', so both separators are split on. For an enum
                // nested as "Agilent.SA.Foo+BitErrors", the mod is "BitErrors". A null enumKey
                // throws NullReferenceException here.
                string[] words = enumKey.GetType().ToString().Split(delimiterChars);
                int WordsNum = words.Length;

                mod = words[WordsNum - 1];              
                // The key always starts with mod + ".", which is the same prefix the reflection
                // path records. For such managers, "BitErrors.Timeout" is therefore looked up as
                // "Timeout".
                key = mod + "." + enumKey.ToString();
            }

		
            /// <summary>
            /// Gets the mod from message ID.
            /// </summary>
            /// <param name='messageID'></param>
            private string GetModFromMessageId(Int16 messageID)
            {
                //Use common error file first
                String mod = m_CommonErrorFileName; 

                // The list itself is the lock object, so code that adds or removes ranges needs to
                // take the same lock.
                lock (m_ErrorIdRanges)
                {
                    if (m_ErrorIdRanges != null)
                    {
                        // Iterate over the existing ranges to find the given messageID.
                        for (int I = 0; I < m_ErrorIdRanges.Count; I++)
                        {
                            ErrorIdRange errorIdRange = (ErrorIdRange)m_ErrorIdRanges[I];
                            // Both bounds are inclusive. Ranges are tried in list order and the
                            // first one holding the id wins, so overlapping ranges resolve to the
                            // earlier entry. With no match, the common error file name is kept,
                            // and it may be empty.
                            if (errorIdRange.Min <= messageID && messageID <= errorIdRange.Max)
                            {
                                mod = errorIdRange.Name;
                                break;
                            }
                        }
                    }
                }

                // Append(null) adds nothing, so a range with a null Name yields "" rather than
                // null. An empty mod then leads to the resource class name "Resources".
                StringBuilder file = new StringBuilder(256);
                file.Append(mod);

            return file.ToString();
        }
        #endregion //Internal_Method
    }
}
