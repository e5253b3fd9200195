/*
 * Issues a software LDAC for one channel, taken from Name. The chip's UpdateAllInputRegisters
 * sequence is run first. Then an LDAC register is written by a reused write transaction, and the
 * channel's clean input-value parameter is copied into the chip's DacRegisters list. DoWrite
 * depends on the transaction Init creates, so Init must be called first.
 */
using System.Numerics;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Data;
using AnalogDevices.Csa.Evaluation.Devices;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Transactions;
using System;
using System.Linq;

namespace Chip.NanoDAC
{
    [ContextName("SoftwareLdac9")]
    public class SoftwareLdacSequence9 : DeviceSequenceTransaction
    {
        /// <summary>
        /// Created on the first invoke and reused for each later write.
        /// </summary>
        private WriteRegisterTransaction writeRegister;

        protected override void DoInvoke()
        {
            NanoDACChip chip = Context as NanoDACChip;

            this.Init();
            
            // Parses Name from index 13 onward. For example, "9" yields channel 9. An empty or
            // non-numeric remainder throws.
            int channel = int.Parse(Name.Substring(13));

            VirtualParameter<int>[] DACRegisterList = chip.DacRegisters;
             
            //Internal Registers
            IRegisterMap internal_registers_block = chip.MemoryMap.RegisterMaps.Where(p => p.Name.Equals("Internal_Registers")).FirstOrDefault();
            // Only the else branch uses this register. A missing "Internal_Registers" map throws
            // on this line.
            IRegister software_ldac_register = internal_registers_block.Registers.Where(p => p.Name.Equals("DAC" + channel.ToString() + "_Software_LDAC")).FirstOrDefault();

            this.UpdateInputRegisters(chip);

            if (chip.SoftwareLdacBitmask || chip.GenericID == "AD5676R_WLCSP")
            {
                // Bitmask mode uses the shared Software_LDAC register with one bit per channel.
                // For channel 9, data is 1 << 9 = 512.
                software_ldac_register = internal_registers_block.Registers.Where(p => p.Name.Equals("Software_LDAC")).FirstOrDefault();
                //write to software ldac register, one bit all other bits zero to invoke software ldac
                int data = 1 << channel;
                DoWrite(software_ldac_register.Address, data);
            }
            else
            {
                // The address already selects the channel, so 0 is written.
                this.DoWrite(software_ldac_register.Address, 0);
            }
            
            // Update dac register parameter
            foreach (IDeviceParameter parameter in chip.Parameters)
            {
                for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
                {
                    // A dirty parameter is skipped. On a match, break leaves only the inner loop,
                    // since i is unused in the test, and a later parameter with the same name
                    // would overwrite the value.
                    if (parameter.Name.Equals("Input_Value_DAC" + channel.ToString()) && !parameter.IsDirty)
                    {
                        DACRegisterList[channel].Data = int.Parse(parameter.Data.ToString());
                        break;
                    }
                }
            }
        }

        private void Init()
        {
            if (this.writeRegister == null)
            {
                this.writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }
            this.writeRegister.Context = this.Context;
        }

        private void DoWrite(int address, BigInteger data)
        {
            this.writeRegister.Address = address;
            this.writeRegister.Data = data;
            // Every write shares this transaction, so each call replaces the previous address and
            // data.
            TransactionManager.ExecuteTransaction(this.writeRegister);
        }

        // Runs the UpdateInputRegisters sequence
        private void UpdateInputRegisters(NanoDACChip chip)
        {
            DeviceSequenceTransaction t = null;
            // Without this sequence the method throws a resolve exception before any register is
            // written.
            if (!chip.Sequences.TryGetSequence(DeviceSequenceId.UpdateAllInputRegisters, out t))
            {
                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve sequence for NanoDAC");
            }
            TransactionManager.ExecuteTransaction(t);
            t.TryThrow();
        }

    }
}
