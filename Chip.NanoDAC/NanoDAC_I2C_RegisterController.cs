/*
 * Drives register writes and reads for the chip through an I2C write/read handler looked up from
 * the parent. A write turns each register into a four-byte packet through DataToWrite, reorders it
 * when MsbFirst is set, and sends three bytes. A read goes to the bus only for addresses 0x10 to
 * 0x1F, as a three-byte command followed by a repeated-start two-byte read. Any other register
 * returns its stored Data. Each transaction is followed by TryThrow.
 */
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Hardware;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;

namespace Chip.NanoDAC
{
    public class NanoDAC_I2C_RegisterController : DynamicI2CRegisterController
    {
        private NanoDACChip MyChip;
        /// <summary>
        /// Built from the same chip, so packets use this controller's chip state.
        /// </summary>
        private DataToWrite myDataToWrite;

        /// <summary>
        /// Handler used for the I2C write and read transactions with the device.
        /// </summary>
        protected ProtocolHandler I2CWriter { get; set; }

        public NanoDAC_I2C_RegisterController(NanoDACChip chip) : base(true, chip.myInputShiftRegister.AddressWidth, true)
        {
            MyChip = chip;
            myDataToWrite = new DataToWrite(chip);
        }

        public override void WriteRegisters(params IRegister[] registers)
        {
            // ensure that the register has a valid parent
            this.CheckHandler();

            // Registers are sent one per transaction in array order; if a transaction throws, the
            // later registers are not written.
            foreach (var reg in registers)
            {
                byte[] DataPacketToWrite = myDataToWrite.getDataPacketToWrite((Register)reg);
                if (MsbFirst)
                {
                    // BitConverter gives machine byte order; on a little-endian machine the
                    // reversal puts the most significant byte first, e.g. 0x00AABBCC becomes 00 AA
                    // BB CC, and the next step makes it AA BB CC 00.
                    Array.Reverse(DataPacketToWrite);
                    DataPacketToWrite = DataPacketToWrite.Skip(1).Concat(new byte[]{0}).ToArray();// drop the unused most significant byte; only the next three bytes are sent
                }
                // Without MsbFirst the array goes out as BitConverter produced it.
                I2cWriteThisData(DataPacketToWrite);
            }
        }

        public void I2cWriteThisData(byte[] data)
        {
            // The handler is looked up again on every call and replaces the one stored in
            // I2CWriter.
            this.I2CWriter = this.Parent.LookupHandler(StandardHandlerId.I2CWriteRead, null);

            // Only the first three bytes of the packet are written, and nothing is read in this
            // transaction.
            this.I2CWriter.TryConfigure<II2CWriteReadHandler>(
                i2c => i2c.WriteBytes = data,
                i2c => i2c.WriteCount = 3,
                i2c => i2c.ReadCount = 0
            );

            TransactionManager.ExecuteTransaction(this.I2CWriter);         
            this.I2CWriter.TryThrow();
        }

        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            this.I2CWriter = this.Parent.LookupHandler(StandardHandlerId.I2CWriteRead, null);
            // One result per requested register, in input order.
            var regData = new BigInteger[registers.Length];
            byte[] readbackData = null;

            var i = 0;
            this.CheckHandler();
            foreach (var reg in registers)
            {
                // Only addresses whose high nibble is 1 (0x10 to 0x1F) are read from the device.
                if ((reg.Address & 0xF0) == 0x10)
                {
                    var dacAddress = reg.Address & 0x0F;
                    // The low nibble picks the channel: address 0x13 gives dacAddress 3 and a
                    // command of 0x93 followed by two zero bytes.
                    var value = 0x90 | dacAddress;
                    var readbackCommand = new byte[] { (byte)value, 0, 0 };

                    this.I2CWriter.TryConfigure<II2CWriteReadHandler>(
                        i2c => i2c.ReadCount = 0,
                        i2c => i2c.WriteBytes = readbackCommand,
                        i2c => i2c.WriteCount = 3
                    );
                    TransactionManager.ExecuteTransaction(this.I2CWriter);
                    I2CWriter.TryThrow();


                    // The second transaction uses a repeated start and reads two bytes with no
                    // write, after the command sent above.
                    this.I2CWriter.TryConfigure<II2CWriteReadHandler>(
                        i2c => i2c.RepeatStart = true,
                        i2c => i2c.ReadCount = 2,
                        i2c => i2c.WriteCount = 0 
                    );

                    TransactionManager.ExecuteTransaction(this.I2CWriter);
                    I2CWriter.TryThrow();


                    // A missing result is raised as a NoResponse register error.
                    if (!I2CWriter.TryGetResult(ref readbackData))
                    {
                        throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.NoResponse), "Register Read failed, result not available");
                    }

                    regData[i] = this.ProcessRawReadData(reg, readbackData);
                }
                else
                {
                    // No bus access for these addresses; the register's stored Data is returned
                    // unchanged.
                    regData[i] = reg.Data;
                }

                i++;
            }

            return regData;
        }
    }
}
