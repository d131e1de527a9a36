namespace Agilent.SA.Types
{
	/// <summary>
	/// The RF input port in use.
	/// </summary>
	public enum RfInputPort
	{
		/// <summary>RF input 2.</summary>
		Port2 = 1,
		/// <summary>RF input 2 through the coupler.</summary>
		RF2_Coupled,
		/// <summary>IF input/output ports used as input.</summary>
		IfioInput1,
		IfioInput2,
		/// <summary>Ports of remote RF heads A and B.</summary>
		RfHeadA1Port,
		RfHeadA2Port,
		RfHeadA3Port,
		RfHeadB1Port,
		RfHeadB2Port,
		RfHeadB3Port
	}
}
