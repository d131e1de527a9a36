namespace Keysight.SA.Data
{
    using System;

    /// <summary>
    /// The data element of a quantity shown in one fixed unit; <see cref="UnitType"/> is the enum of its unit
    /// (marked [UnitList], the members carrying their GUI and SCPI names).
    /// </summary>
    public class SAFixedUnitDataElement : SADoubleDataElement
    {
        public SAFixedUnitDataElement(Type unitType)
        {
            UnitType = unitType;
        }

        public Type UnitType { get; private set; }
    }
}
