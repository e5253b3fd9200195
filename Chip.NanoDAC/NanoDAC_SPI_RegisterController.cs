/*
 * Maps register reads and writes for the chip onto 24-bit SPI frames. For writes, DataToWrite
 * encodes each register and the frames are sent one at a time through SpiWriter. A read of a
 * register whose address has high nibble 1 takes two transactions: a readback command naming the
 * register through SpiWriter, then an all-zero frame through SpiReader whose reply is decoded. For
 * one excluded chip model, and for every other address, the cached register value is returned with
 * no bus traffic. The address and data widths given to the base come from the chip's input shift
 * register.
 */
using System;
using System.Linq;
using System.Text;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Hardware;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Transactions;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;

namespace Chip.NanoDAC
{
    public class NanoDAC_SPI_RegisterController : AdiSpiRegisterController
    {
        NanoDACChip MyChip;
        DataToWrite myDataToWrite;
        public NanoDAC_SPI_RegisterController(NanoDACChip chip) :
            base(addressWidth: chip.myInputShiftRegister.AddressWidth, dataWidth: chip.myInputShiftRegister.DataWidth)
        {
            MyChip = chip;
            // The encoder is built once per controller and tied to this chip, so every write
            // encodes frames for the same chip.
            myDataToWrite = new DataToWrite(chip);
        }

        public override void WriteRegisters(params IRegister[] registers)
        {
            // Checked before any frame is sent. Registers are written in the given order. An
            // exception from one frame leaves the later registers unwritten, and an entry that is
            // not a Register throws InvalidCastException.
            base.CheckHandler();
            foreach (Register r in registers)
            {
                byte[] writeCommandByte = myDataToWrite.getDataPacketToWrite(r);
                SpiWriteThisData(writeCommandByte);
            }
        }

        /// <summary>
        /// Writing data to the chip
        /// </summary>
        public void SpiWriteThisData(byte[] data)
        {
            // Every write is a single full-duplex 24-bit word. TryThrow raises any error the SPI
            // transaction recorded, so a failed write throws here.
            int numberOfBits = 24;
            SpiWriter.TryConfigure<ISpiWriteReadHandler>(new Action<ISpiWriteReadHandler>[]
            {
                spi => spi.HalfDuplex = false,
                spi => spi.BitsPerReadWord = numberOfBits,
                spi => spi.WriteBytes = data,
                spi => spi.WriteWordCount = 1
            });
            TransactionManager.ExecuteTransaction(SpiWriter);
            SpiWriter.TryThrow();
        }

        public override System.Numerics.BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            int numberOfBits = 24;
            // Results line up with the input because ctr indexes both registers and
            // registersToRead; an empty input returns an empty array.
            System.Numerics.BigInteger[] registersToRead = new System.Numerics.BigInteger[registers.Length];
            byte[] retrievedBytes = null;
            int ctr = 0;
            base.CheckHandler();
            foreach (Register register in registers)
            {
                if ((register.Address & 0xF0) == 0x10 && !this.MyChip.ToString().Contains("AD5683R"))
                {               //if it is a READ command and chip model is not AD5683, set READBACK mode
                    {
                        var selIndex = register.Address & 0x0F;
                        // The register's low nibble is OR-ed into the command byte in bits 16 to
                        // 23. Example: address 0x13 gives selIndex 3 and readbackCommandByte
                        // 0x930000. On a little-endian machine, GetBytes turns that into 00 00 93
                        // 00.
                        int readbackCommandByte = (0x90 << 16) | (selIndex << 16);
                        byte[] readbackCommandByteArray = BitConverter.GetBytes(readbackCommandByte);

                        //... now send that command to the chip.
                        SpiWriter.TryConfigure<ISpiWriteReadHandler>(new Action<ISpiWriteReadHandler>[]
                        {
                            spi => spi.HalfDuplex = false,
                            spi => spi.BitsPerReadWord = numberOfBits,
                            spi => spi.WriteBytes = readbackCommandByteArray,
                            spi => spi.WriteWordCount = 1
                        });
                        TransactionManager.ExecuteTransaction(SpiWriter);
                        SpiWriter.TryThrow();
                    }

                    {
                        //Send NOP to chip and read the answer.
                        SpiReader.TryConfigure<ISpiWriteReadHandler>(new Action<ISpiWriteReadHandler>[]
                        {
                            spi => spi.HalfDuplex = false,
                            spi => spi.BitsPerReadWord = numberOfBits,
                            spi => spi.WriteBytes = BitConverter.GetBytes(0x00000000),
                            spi => spi.WriteWordCount = 1
                        });
                        // The reply to this all-zero frame, not to the command frame, is what gets
                        // decoded below, so the two transactions must stay in this order.
                        TransactionManager.ExecuteTransaction(SpiReader);
                        SpiReader.TryThrow();
                        var succeeded = SpiReader.TryGetResult(out retrievedBytes);
                        // A missing result raises a RequestFailed register exception instead of
                        // leaving this slot at zero.
                        if (!succeeded)
                        {
                            throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.RequestFailed), "Register Read failed, result not available");
                        }
                        {
                            registersToRead[ctr] = ProcessRawReadData(register, retrievedBytes);

                        }
                    }
                }
                else
                {
                    // No bus access here: the register's cached Data is returned as it is.
                    registersToRead[ctr] = register.Data;
                }
                ctr++;
            }

            return registersToRead;
        }
    }
}
