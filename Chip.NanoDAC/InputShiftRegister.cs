/*
 * Describes how a serial frame splits into command, DAC address and data fields. A field is read
 * by packing an address and a data value into one integer, masking that field's bits and shifting
 * them down to bit 0.
 */
namespace Chip.NanoDAC
{
    public class InputShiftRegister
    {
        public int GetCommandValue(int RegAddress, int RegData)
        {
            int mask;

            // Example with AddressWidth 8 and DataWidth 16: RegAddress 0x31 gives (0x31 << 16) +
            // data. The mask 0xF00000 keeps 0x300000, and shifting by Offset 20 returns 3.
            mask = CommandWord.GetMask(AddressWidth + DataWidth);

            return ((((RegAddress << DataWidth) + RegData) & mask) >> CommandWord.Offset);
        }

        public InputShiftRegisterField CommandWord;

        public InputShiftRegisterField DacAddressWord;

        public InputShiftRegisterField DataWord;
        public int AddressWidth;

        public int DataWidth;
    }

    public class InputShiftRegisterField
    {
        public InputShiftRegisterField(int regWidth, int regOffset)
        {
            Width = regWidth;
            Offset = regOffset;
            Value = 0;
        }

        public int GetMask(int SpiFrameLenght)
        {
            int mask = 0;
            for (int i = 0; i < SpiFrameLenght; i++)
            {
                mask = mask << 1;

                // Bits are built top down, so iteration i sets bit SpiFrameLenght - 1 - i. The
                // test keeps bits Offset through Offset + Width - 1: frame 24, offset 20, width 4
                // gives 0xF00000, and width 0 gives 0.
                if (i < SpiFrameLenght - Offset && i >= SpiFrameLenght - Offset - Width)
                {
                    mask += 1;
                }
            }

            return mask;
        }

        /// <summary>
        /// Same packing and masking as GetCommandValue, but for this field, with the widths passed
        /// in.
        /// </summary>
        public int GetValue(int RegAddress, int RegData, int AddressWidth, int RegisterWidth)
        {
            int mask;

            mask = GetMask(AddressWidth + RegisterWidth);

            return ((((RegAddress << RegisterWidth) + RegData) & mask) >> Offset);
        }

        public int Width;
        public int Offset;
        public int Value;
    }
}
