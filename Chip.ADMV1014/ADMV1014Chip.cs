using AnalogDevices.Csa.Evaluation.Chips.Standard;

namespace Chip.ADMV1014
{
    /// <summary>
    /// Memory chip class for the ADMV1014 downconverter, reached through the ADRF SPI register controller.
    /// </summary>
    public sealed class ADMV1014Chip : StandardMemoryChip
    {
        /// <summary>
        /// Register access uses the ADRF controller, which adds parity and read-enable bits.
        /// </summary>
        public ADMV1014Chip()
            : base(new AdrfSpiRegisterController())
        {

        }
    }
}
