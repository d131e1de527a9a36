using System.Resources;

namespace Agilent.SA.Application
{
	/// <summary>
	/// Message texts of the instrument application (MessageResource.resx beside this file).
	/// </summary>
	public static class MessageResource
	{
		private static ResourceManager resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new ResourceManager(typeof(MessageResource));
				return resourceMan;
			}
		}

		/// <summary>Caption of the correction-group break dialog.</summary>
		public static string MsgCorrGroupBreakHeader
		{
			get { return ResourceManager.GetString("MsgCorrGroupBreakHeader"); }
		}

		/// <summary>Text of the break dialog's button that resumes the frequency scan.</summary>
		public static string MsgCorrGroupFreqScanResumeScan
		{
			get { return ResourceManager.GetString("MsgCorrGroupFreqScanResumeScan"); }
		}
	}
}
