/*
 * Exposes a sequence of doubles through a settable indexer and a length.
 */
namespace Agilent.SA.Instrument.Shared
    {
    public interface IArrayAdapter
        {
        double this[int index] { get; set; }

        int Length { get; }
        }
    }
