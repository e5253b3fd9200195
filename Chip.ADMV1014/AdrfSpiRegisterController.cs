using System;
using System.Numerics;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Numerics;

namespace Chip.ADMV1014
{
    /// <summary>
    ///     ADRF SPI Register Controller.
    /// </summary>
    public class AdrfSpiRegisterController : SpiRegisterControllerBase
    {
        #region Construction and Destruction

        /// <summary>
        ///     Initializes a new instance of the <see cref="AdrfSpiRegisterController" /> class.
        /// </summary>
        public AdrfSpiRegisterController()
            : base(false, 8, 8, 16)
        {
            // Bit 6 (0x40) is ORed into the address of every read command.
            readEnableBit = 1 << 6;
        }

        #endregion

        #region Variables

        private readonly int readEnableBit;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the read enable bit
        /// </summary>
        protected int ReadEnableBit
        {
            get { return readEnableBit; }
        }
        #endregion

        #region Overrides

        /// <summary>
        ///     Process the raw read data.
        /// </summary>
        /// <param name="reg">
        ///     The register.
        /// </param>
        /// <param name="wordBytes">
        ///     The word bytes.
        /// </param>
        /// <returns>
        ///     The <see cref="BigInteger" />.
        /// </returns>
        protected override BigInteger
            ProcessRawReadData(IRegister reg, byte[] wordBytes)
        {
            // new BigInteger(byte[]) reads little-endian two's complement; the mask keeps the low
            // PayloadWidth bits and clears any sign.
            var data = new BigInteger(wordBytes) & (BigInteger) (( ( 1 << PayloadWidth ) ) - 1);
            // Parity is checked over the response combined with the read command frame for the
            // same address.
            if (( data | ( BigInteger ) ( ( reg.Address | ReadEnableBit ) << ( PayloadWidth + 1 ) ) ).ToByteArray().GetOddParity() == 0)
            {
                data |= 1 << 16;
            }

            // Shifting right drops bit 0, the position writes use for parity.
            return data >> 1;
        }

        /// <summary>
        ///     Get the read command bytes for the register.
        /// </summary>
        /// <param name="reg">
        ///     The register.
        /// </param>
        /// <returns>
        ///     The byte array.
        /// </returns>
        protected override Byte[] GetReadCommandBytes(IRegister reg)
        {
            if (DuplexReadRequired)
            {
                // Have to return a command equal the word length (read extra clocks for response)
                return ( (BigInteger)( ( reg.Address | ReadEnableBit ) << ( PayloadWidth + 1 ) ) ).ToByteArray();
            }

            // Non-duplex reads send only the flagged address shifted past bit 0, e.g. address 0x6
            // gives 0x8C, as four bytes in BitConverter's byte order.
            return BitConverter.GetBytes((uint)( ( reg.Address | ReadEnableBit ) << 1 ));
        }

        /// <summary>
        ///     Get the write command bytes for the register.
        /// </summary>
        /// <param name="reg">
        ///     The register.
        /// </param>
        /// <returns>
        ///     The byte array.
        /// </returns>
        protected override Byte[] GetWriteCommandBytes(IRegister reg)
        {
            // Frame layout: address above PayloadWidth data bits, with bit 0 left for parity. With
            // PayloadWidth 16, address 0x3 and data 0x3157 give 0x662AE before parity.
            var word = (BigInteger)( reg.Address << ( PayloadWidth + 1 ) ) | reg.Data << 1;
            var bytes = word.ToByteArray();

            // ToByteArray is little-endian, so bytes[0] holds bit 0, which is set when
            // GetOddParity returns 0 for the frame.
            if (bytes.GetOddParity() == 0)
            {
                bytes[0] = (Byte)( bytes[0] | 1 );
            }

            return bytes;
        }

        #endregion
    }
}
