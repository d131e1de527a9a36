using System.Resources;

namespace Agilent.SA.Application.ResourceCatalog
{
    /// <summary>
    /// Soft panel texts, read from the "Softpanel" module's catalog (files/Softpanel/SoftpanelResources.resx),
    /// where SAResourceManager finds them too: the keys carry the module prefix.
    /// </summary>
    public class SoftpanelResources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// Gets the resource manager of the soft panel texts.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Agilent.SA.Instrument.Shared.files.Softpanel.SoftpanelResources", typeof(SoftpanelResources).Assembly);
                }
                return resourceMan;
            }
        }

        public static string SnglharmLOx1WithBrackets
        {
            get { return ResourceManager.GetString("Softpanel.SnglharmLOx1WithBrackets"); }
        }

        public static string SnglharmLOx2WithBrackets
        {
            get { return ResourceManager.GetString("Softpanel.SnglharmLOx2WithBrackets"); }
        }

        public static string MultiharmWithBrackets
        {
            get { return ResourceManager.GetString("Softpanel.MultiharmWithBrackets"); }
        }

        public static string USBMixerWithBrackets
        {
            get { return ResourceManager.GetString("Softpanel.USBMixerWithBrackets"); }
        }
    }
}
