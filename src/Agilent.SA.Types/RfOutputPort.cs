namespace Agilent.SA.Types
{
	/// <summary>
	/// The RF output port in use.
	/// </summary>
	public enum RfOutputPort
	{
		/// <summary>Ports of remote RF heads A and B.</summary>
		RfHeadA1Port = 1,
		RfHeadA2Port,
		RfHeadA3Port,
		RfHeadB1Port,
		RfHeadB2Port,
		RfHeadB3Port,
		/// <summary>IF input/output ports used as output.</summary>
		IfioOutput1,
		IfioOutput2
	}
}
