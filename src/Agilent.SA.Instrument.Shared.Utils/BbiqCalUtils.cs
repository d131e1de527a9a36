using System;
using System.IO;
using System.Windows.Media.Imaging;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Keysight.SA.Data;

namespace Agilent.SA.Instrument.Shared.Utils
{
    public class BbiqCalUtils
    {

        /// <summary>
        /// Re-encodes the bitmap as PNG into a memory stream and decodes that stream into a
        /// BitmapImage.
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap originalImage)
        {
            var returnedBitmapImage = new BitmapImage();
           
            using (var memory = new MemoryStream())
            {
                using (var tempBitmap = new System.Drawing.Bitmap(originalImage))
                {
                    tempBitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                }
                // Save leaves the stream position at the end, so it is rewound before WPF reads
                // it.
                memory.Position = 0;

                returnedBitmapImage.BeginInit();
                returnedBitmapImage.StreamSource = memory;
                // OnLoad makes EndInit decode the whole stream at once, so the image stays usable
                // after the using block disposes the memory stream.
                returnedBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                returnedBitmapImage.EndInit();
            }

            return returnedBitmapImage;
        }

        public static bool IsActiveProbe(BbiqProbeCalType type)
        {
            ISystemDataService systemDataService = InstrumentServiceProvider.GetService<ISystemDataService>();
            IBooleanParameter isProbeActive = null;
            IBooleanParameter isProbeSupported = null;

            if (type == BbiqProbeCalType.IProbe)
            {
                isProbeActive = systemDataService["BBIQ Probe Offset I"] as IBooleanParameter;
                isProbeSupported = systemDataService["BBIQ Probe Offset I Supported"] as IBooleanParameter;
            }
            else if (type == BbiqProbeCalType.QProbe)
            {
                isProbeActive = systemDataService["BBIQ Probe Offset Q"] as IBooleanParameter;
                isProbeSupported = systemDataService["BBIQ Probe Offset Q Supported"] as IBooleanParameter;
            }

            if (isProbeActive == null || isProbeSupported == null)
                return false;

            // Returns true when either the active flag or the supported flag is set, not only when
            // both are.
            return isProbeActive.Value || isProbeSupported.Value;
        }

        public static bool IsSpecialProbeModel(BbiqProbeCalType type)
        {
            ISystemDataService systemDataService = InstrumentServiceProvider.GetService<ISystemDataService>();
            IStringParameter model = null;
            IStringParameter bar = null;

            if (type == BbiqProbeCalType.IProbe)
            {
                model = systemDataService["BBIQ Probe Model I"] as IStringParameter;
                bar = systemDataService["BBIQ Probe Model IBar"] as IStringParameter;
            }
            else if (type == BbiqProbeCalType.QProbe)
            {
                model = systemDataService["BBIQ Probe Model Q"] as IStringParameter;
                bar = systemDataService["BBIQ Probe Model QBar"] as IStringParameter;
            }
            
            //chenk the probe model only , indicating it is  special difference probe 1153 series
            if (model != null && model.Value != null && model.Value.StartsWith("1153"))
                 return true;
          
            
            return false;
        }

        public static bool IsDifferentialProbe(BbiqProbeCalType type)
        {
            ISystemDataService systemDataService = InstrumentServiceProvider.GetService<ISystemDataService>();
            IEnumParameter inputConfig = null;

            if (type == BbiqProbeCalType.IProbe)
            {
                inputConfig = systemDataService["BBIQ InputConfig I"] as IEnumParameter;
            }
            else if (type == BbiqProbeCalType.QProbe)
            {
                inputConfig = systemDataService["BBIQ InputConfig Q"] as IEnumParameter;
            }

            if (inputConfig == null)
                return false;

            // The enum parameter's raw value is cast to BbiqInputConfig, so the parameter's values
            // must line up with that enum's members.
            return (BbiqInputConfig)inputConfig.Value == BbiqInputConfig.Differential;
        }
    }
}
