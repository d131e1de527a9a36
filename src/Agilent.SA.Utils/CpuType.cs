namespace Agilent.SA.Utils
    {
    /// <summary>
    /// This info is in MaintIO software - but we need it here before Maintenance.dll loads
    /// </summary>
    public enum CpuType
        {
        /// <summary>
        /// Values are implicit and positional, so adding a member anywhere but the end renumbers
        /// the later ones.
        /// </summary>
        Generic,
        // Nimtz1 -> Era1
        Nimitz1,
        // Nimtz2 -> Era1
        Nimitz2,
        // Nimtz2s -> Era2
        Nimitz2sLC,
        // Nimtz -> Era2
        NimitzLCPlus,
        // Nimitz2 -> Era2
        NimitzHPSPlus,
        // Nimitz 3 also called Dell base - HP model - P4 650 CPU - no fan - Era 2
        Nimitz3HP,
        // Nimitz 3 also called Dell base - LowerCost model - P4 530J CPU - fan - Era 2
        Nimitz3LC,
        }
    }
