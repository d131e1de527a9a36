using System;
using System.Collections;
using System.Collections.Generic;


using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;
using Agilent.SA.View;

namespace Agilent.SA.Utils
{
    public class PlatformUtils
    {
        /// <summary>
        /// A key that is absent or holds a non-bool value is handled inside SafeGet rather than by
        /// a cast here, unlike GetWBExtendIfFlatness.
        /// </summary>
        public static bool IsHwAccelerationAvailable(Hashtable platformDatabase)
        {
            // Ah yes, this is tautological... it just seems that we are wrapping it in a platform utils for now
            return platformDatabase.SafeGet<bool>("HwAccelerationAvailable");
        }

        public static bool LOCanSweep(Hashtable platformDatabase)
        {
            return platformDatabase.SafeGet<bool>("LOCanSweep");
        }

        public static bool SteppedBucketsAvailable(Hashtable platformDatabase)
        {
            return platformDatabase.SafeGet<bool>("SteppedBucketsAvailable");
        }

        public static bool IsBBIQAvailable(Hashtable platformDatabase)
        {
            return platformDatabase.SafeGet<bool>("BBIQ Available");
        }

        /// <summary>
        /// Does instrument have sufficient arb sample rates OR BBIQ ( | BBIQ for M9393B )
        /// </summary>
        /// <param name="platformDatabase"></param>
        /// <returns></returns>
        public static bool IsMEQHardwareCapabilityAvailable(Hashtable platformDatabase)
        {
            bool anyArbSampleRateAvail = platformDatabase.SafeGet<bool>("AnyArbSampleRateAvailable");
            // Either flag is enough: arb sample rate support or BBIQ.
            bool isMEQHardwareCapabilityAvail = anyArbSampleRateAvail || IsBBIQAvailable(platformDatabase);
            return isMEQHardwareCapabilityAvail;
        }

        public static bool GetWBExtendIfFlatness(double ifbw, Hashtable platformDatabase)
        {
            // Unlike SafeGet, this unboxing cast throws if the key is missing (null) or holds a
            // non-bool.
            if ((bool)platformDatabase["WBDIFAvailable"] == false)
                return false;

            if ((bool)platformDatabase["WBDIF_ExtendedAvailable"] == false)
                return false;

            // Both flags must be true before this call, because GetWBDIF_MaxIFBw asserts on
            // WBDIFAvailable and throws when DIFCapabilities is missing.
            double maxIFBw = GetWBDIF_MaxIFBw(platformDatabase);

            // Strictly greater: with a 40e6 max, an ifbw of exactly 40e6 returns false.
            return (ifbw > maxIFBw);
        }

        // It is not valid to the property of IF BW if WBDIF is not on (i.e. should return 0.0). This fact is checked with an assert.
        public static double GetWBDIF_MaxIFBw(IDictionary platformDatabase)
        {
            // Can only get to wbDIF_MaxIFBw if widebandAvaliable is true...see assert below
            AssertUtil.DebugAssert("WBDIF not available", (Boolean)platformDatabase["WBDIFAvailable"]);
            // The `as` cast gives null both for a missing key and for a value that is not a
            // Hashtable array.
            Hashtable[] diffCapabilities = platformDatabase["DIFCapabilities"] as Hashtable[];
            AssertUtil.DebugAssert("GetWBDIF_MaxIFBw", (diffCapabilities != null));

            if (diffCapabilities == null) throw new ApplicationException("DIF Capabilities missing");

            double maxIfBw = 0.0;
            // The first entry named "WBDIF" wins. If there is none, 0.0 is returned, with only a
            // debug assert.
            foreach (Hashtable diff in diffCapabilities)
            {
                string dif = diff["Name"] as string;
                if (dif == "WBDIF")
                {
                    // The stored value must be a boxed double. A boxed float or int throws
                    // InvalidCastException.
                    maxIfBw = (double)diff["MaxIFBw"];
                    break;
                }
            }

            AssertUtil.DebugAssert("wbDIF_MaxIFBw should not be 0.0", (maxIfBw != 0.0));
            return maxIfBw;
        }
    }

}
