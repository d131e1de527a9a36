using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
	/// <summary>
	/// The largest information (IF) bandwidths that the bandwidth licence allows, per IF path kind.
	/// </summary>
	[Serializable]
	public class InformationBwMaximums : IComparable
	{
		private readonly double m_standard;
		private readonly double m_wideIF;
		private readonly double m_wideRF;
		private readonly double m_wideIQ;

		public InformationBwMaximums(double standard, double wideIF, double wideRF, double wideIQ)
		{
			m_standard = standard;
			m_wideIF = wideIF;
			m_wideRF = wideRF;
			m_wideIQ = wideIQ;
		}

		/// <summary>The largest bandwidth of the wideband RF paths, in Hz.</summary>
		public double WideRF { get { return m_wideRF; } }

		/// <summary>Orders by the bandwidths allowed: standard, wide IF, wide RF, wide IQ.</summary>
		public int CompareTo(object obj)
		{
			InformationBwMaximums other = obj as InformationBwMaximums;
			if (other == null)
				return 1;
			int result = m_standard.CompareTo(other.m_standard);
			if (result == 0)
				result = m_wideIF.CompareTo(other.m_wideIF);
			if (result == 0)
				result = m_wideRF.CompareTo(other.m_wideRF);
			if (result == 0)
				result = m_wideIQ.CompareTo(other.m_wideIQ);
			return result;
		}
	}
}
