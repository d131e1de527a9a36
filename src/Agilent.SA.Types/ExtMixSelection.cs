/*
 * Lists the external mixer choices. Values are implicit and run from 0 (Custom) upward in
 * declaration order, so inserting or reordering a member shifts the integer value of every member
 * after it.
 */
namespace Agilent.SA.Types
{
	/// <summary>
	/// The external mixer selected: a custom mixer, a packaged Agilent/Keysight or MixerPath mixer, or a USB
	/// (MMS) smart mixer.
	/// </summary>
	public enum ExtMixSelection
	{
		Custom,
		Agilent_V_8_75_11p0_GHz,
		Agilent_W_10_17p1_GHz,
		Agilent_D_13p75_21p0_GHz,
		Agilent_Q_16p5_26p6_GHz,
		Agilent_Q_33_50p0_GHz,
		Agilent_W_60_87_GHz,
		Agilent_W_75_110_GHz,
		Agilent_F_90_140_GHz,
		Agilent_D_110_170_GHz,
		Agilent_D_140_220_GHz,
		Agilent_G_170_260_GHz,
		Agilent_Y_220_325_GHz,
		Agilent_M_325_500_GHz,
		Agilent_Z_500_750_GHz,
		Agilent_CartWG_75_110_GHz,
		Agilent_CartWG_110_170_GHz,
		Agilent_CartWG_140_220_GHz,
		Agilent_CartWG_90_140_GHz,
		Agilent_E_60_90_GHz,
		Agilent_G_21p9_34p1_GHz,
		Agilent_F_26p44_39p0_GHz,
		Agilent_H_32_48p9_GHz,
		Agilent_A_30p8_50p0_GHz,
		Agilent_J_37p6_52p0_GHz,
		Agilent_U_39p6_50p2_GHz,
		Agilent_U_48_65_GHz,
		Agilent_V_50_75_GHz,
		Agilent_R_19_32p9_GHz,
		MixerPath_D_110_170_GHz,
		MixerPath_D_140_220_GHz,
		MixerPath_G_170_260_GHz,
		/// <summary>
		/// The MMS members start at value 32.
		/// </summary>
		MMS_V_2p9_4_75_GHz,
		MMS_2_8V_750p0_2p2GHz,
		MMS_V_2p9_4_75_Coaxial_GHz,
		MMS_W_10_17p1_GHz,
		MMS_E_60_90_GHz,
		MMS_E_60_90_Dual_GHz,
		MMS_V_2p9_4_75_Dual_GHz,
		MMS_W_10_17p1_Dual_GHz,
		/// <summary>
		/// Mixer42 to Mixer44 have values 40 to 42.
		/// </summary>
		Mixer42,
		Mixer43,
		Mixer44,
		/// <summary>
		/// This is the last member, with value 43; a member appended after it leaves every existing
		/// value unchanged.
		/// </summary>
		MMS_C_3p4_to_4p2GHz,
	}
}
