/*
 * Builds the byte packet for one register write by filling the chip's shared input shift register
 * fields (command, DAC address and data) from the register and packing them into one 32-bit value.
 * When the chip's update mode holds the write-and-update command byte, a write to a DACn_Input
 * register forces that command and its data is also copied into the chip's matching DAC register.
 */
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;

namespace Chip.NanoDAC
{
    public class DataToWrite
    {
        /// <summary>
        /// Shared chip model; each call to getDataPacketToWrite overwrites its input shift register
        /// fields, so a packet reflects only the last register passed in.
        /// </summary>
        private NanoDACChip MyChip;

        public DataToWrite(NanoDACChip MyChip)
        {
            this.MyChip = MyChip;            
        }

        public byte[] getDataPacketToWrite(Register reg)
        {
            MyChip.myInputShiftRegister.DataWord.Value = (int)reg.Data;
            var addressWidth = MyChip.myInputShiftRegister.AddressWidth;
            var dataWidth = MyChip.myInputShiftRegister.DataWidth;
            // Command and address fields are both derived from the register address and data plus
            // the two field widths, each through its own GetValue.
            MyChip.myInputShiftRegister.CommandWord.Value = MyChip.myInputShiftRegister.CommandWord.GetValue(reg.Address, (int)reg.Data, addressWidth, dataWidth);
            MyChip.myInputShiftRegister.DacAddressWord.Value = MyChip.myInputShiftRegister.DacAddressWord.GetValue(reg.Address, (int)reg.Data, addressWidth, dataWidth);

            // Only in this mode are the command and data computed above replaced; in any other
            // mode the GetValue results are used unchanged.
            if (MyChip.updateMode.Data == MyChip.WriteToAndUpdateDacRegister.commandByte)
            {
                string DacRegName = "";
                for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
                {
                    DacRegName = "DAC" + i.ToString() + "_Input";
                    // The comparison ignores case, so "dac3_input" matches channel 3; the names
                    // differ per channel, so at most one channel matches.
                    if (reg.Name.Equals(DacRegName, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        MyChip.myInputShiftRegister.CommandWord.Value = MyChip.WriteToAndUpdateDacRegister.commandByte;
                        MyChip.myInputShiftRegister.DataWord.Value    = (int)reg.Data;
                        // Keeps the chip's DAC register copy in step with what is being written.
                        MyChip.DacRegisters[i].Data                   = (int)reg.Data;
                    }
                }
            }
            
            // Write the input shift register value: command word, DAC address word and data word
            return System.BitConverter.GetBytes(((uint)(MyChip.myInputShiftRegister.CommandWord.Value << MyChip.myInputShiftRegister.CommandWord.Offset)
                                                      | (uint)(MyChip.myInputShiftRegister.DacAddressWord.Value << MyChip.myInputShiftRegister.DacAddressWord.Offset)
                                                      | (uint)(MyChip.myInputShiftRegister.DataWord.Value << MyChip.myInputShiftRegister.DataWord.Offset)));
        }
    }
}
