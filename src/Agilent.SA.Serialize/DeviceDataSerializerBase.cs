using System;
using Keysight.SA.Data;
using System.IO;
using Agilent.SA.Types;
using Agilent.SA.Application;
using Agilent.SA.Application.ResourceCatalog;
using Agilent.SA.InstInterfaces;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using Agilent.SA.SystemInternal;
using Agilent.SA.Serialize;

namespace Agilent.SA.Serialize
{
   [Serializable]
        /// <summary>
        /// Defines a serializer that is intended for single Device Data save and recall
        /// </summary>
    public abstract class DeviceDataSerializerBase : DataSerializerBase
    {
        /// <summary>
        /// Set once at construction and passed unchanged to every save and recall, so one
        /// serializer instance always handles a single device data type.
        /// </summary>
        private DeviceDataType m_DeviceDataType;

        /// <summary>
        /// Protected constructor intended for derived classes
        /// </summary>
        protected DeviceDataSerializerBase(DeviceDataType deviceDataType)
        {
            m_DeviceDataType = deviceDataType;
        }

        /// <summary>
        /// implementation of the export contract which simply passes the export to the serializer service container
        /// </summary>
        /// <param name="path">filename to export to</param>
        /// <param name="index">index of the export operation</param>
        /// <returns>true if successful</returns>
        protected override bool DoExport(string path, int index)
        {
            InstInterfaces.IDeviceDataServiceContainer deviceData = InstrumentServiceProvider.GetService<InstInterfaces.IDeviceDataServiceContainer>();

            Boolean success = false; 

            try
            {
                // Any exception from the service is logged, reported as an execution error and
                // turned into a false return, so callers never see it thrown.
                success = deviceData.SaveDeviceData(path, m_DeviceDataType);
            }
            catch (Exception e)
            {
                success = false;
                MessageLogger.Instance.PublishException("DeviceDataSerializerBase::DoExport", e);
                InstInterfaces.IMessageService msgService =
                    InstInterfaces.InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();

                // Posted only when a message service is registered; the method still returns false
                // without it.
                if (msgService != null)
                {
                    msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.ExecutionError,
                        "Execution Error; See details in Windows Event Log under SA");
                }
            }
            return success;
        }


        /// <summary>
        /// implementation of the import contract which simply passes the import to the serializer service container
        /// </summary>
        /// <param name="path">filename to export from</param>
        /// <param name="index">index of the import operation</param>
        /// <param name="warnings">Optional list of warnings that occurred during import</param>
        /// <returns>true if successful</returns>
        protected override bool DoImport(string path, int index, List<IRecallWarning> warnings = null)
        {
            // A missing file is reported as file-not-found and returns early, before the device
            // data service is asked for anything.
            if (!File.Exists(path))
            {
                IMessageService messageService = InstrumentServiceProvider.GetService<IMessageService>();
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.FileNameNotFound, path);
                return false;
            }

            Boolean success = false;

            InstInterfaces.IDeviceDataServiceContainer deviceData = InstrumentServiceProvider.GetService<InstInterfaces.IDeviceDataServiceContainer>();

            try
            {
                // A thrown exception ends up posting two errors: the execution error here, then
                // the corrupt-or-stale error below.
                success = deviceData.RecallData(path, m_DeviceDataType);
            }
            catch (Exception e)
            {
                success = false;
                MessageLogger.Instance.PublishException("DeviceDataSerializerBase::DoImport", e);
                InstInterfaces.IMessageService msgService =
                    InstInterfaces.InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();

                if (msgService != null)
                {
                    msgService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.ExecutionError,
                        "Execution Error; See details in Windows Event Log under SA");
                }
            }

            // Covers both a false result from the service and a caught exception, since either
            // leaves success false.
            if (!success)
            {
                InstInterfaces.IMessageService messageService = InstrumentServiceProvider.GetService<InstInterfaces.IMessageService>();
                messageService.PostErrorMsg(Keysight.Ccl.Api.ScpiStatusNumber.DataCorruptOrStale, path);
            }
            return success;
        }
    }
}
