/*
 * Runs a software LDAC update for one DAC channel, whose number is parsed from the transaction's
 * Name. DoInvoke first runs the chip's apply-settings sequence through UpdateInputRegisters. It
 * then writes an LDAC register through a single reused WriteRegisterTransaction, which Init
 * prepares and DoWrite sends. Last, it copies clean Input_Value_DAC parameter data for that
 * channel into the chip's DAC register model. Init must run before any DoWrite call, because
 * DoWrite uses the transaction that Init creates.
 */
using System;
using AnalogDevices.Csa.Constructs;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.Hardware;
using AnalogDevices.Csa.Transactions;
using AnalogDevices.Csa.Exceptions;
using System.Numerics;
using System.Linq;

namespace Chip.NanoDAC
{
    /// <summary>
    /// -------------------------------------------------------------------
    /// <para>Applies the settings of the Software LDAC to the IC</para>
    /// </summary>
    [ContextName("SoftwareLdac6")]
    public class SoftwareLdacSequence6 : DeviceSequenceTransaction
    {
        /// <summary>
        /// Created on first use by Init and reused by every later DoWrite of this instance.
        /// </summary>
        private WriteRegisterTransaction writeRegister;

        protected override void DoInvoke()
        {
            NanoDACChip chip = Context as NanoDACChip;
            Init();

            // The text of Name from index 13 onward must parse as an integer, or Int32.Parse
            // throws. The resulting channel picks the register names, the mask bit and the DAC
            // register entry used below.
            int channel = Int32.Parse(Name.Substring(13));
            var dac = chip.DacRegisters;

            IRegisterMap map = chip.MemoryMap.RegisterMaps.Where(p => p.Name.Equals("Internal_Registers")).FirstOrDefault();

            // Only the else branch writes this per-channel register. FirstOrDefault returns null
            // when the map has no register of this name, so the register must exist for that
            // branch.
            IRegister reg = map.Registers.Where(p => p.Name.Equals("DAC" + channel + "_Software_LDAC")).FirstOrDefault();

            // Update the input registers
            this.UpdateInputRegisters(chip);

            // Mask the software LDAC
            if (chip.SoftwareLdacBitmask || chip.GenericID == "AD5676R_WLCSP")
            {
                reg = map.Registers.Where(p => p.Name.Equals("Software_LDAC")).FirstOrDefault();
                // One bit per channel: channel 3 gives 1 << 3 = 8, binary 1000.
                int mask = 1 << channel;
                DoWrite(reg.Address, mask);
            }
            else //Expected  = 0
            {
                DoWrite(reg.Address, 0);
            }

            // Set the value in External LDAC Regsiter
            foreach (var item in chip.Parameters)
            {
                for (int j = 0; j < NanoDACConstants.MaxChannels; j++)
                {
                    // Only a non-dirty parameter for this channel is copied. Its Data goes through
                    // ToString and Int32.Parse, so it must be an integer that fits in an int.
                    if (item.Name.Equals("Input_Value_DAC" + channel) && item.IsDirty == false)
                    {
                        dac[channel].Data = Int32.Parse(item.Data.ToString());
                        break;
                    }
                }
            }
        }

        private void Init()
        {
            if (writeRegister == null)
                writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();

            // Context is set again on every invocation so the cached transaction targets the
            // current chip.
            writeRegister.Context = Context;
        }

        private void DoWrite(int address, BigInteger data)
        {
            this.writeRegister.Address = address;
            this.writeRegister.Data = data;
            TransactionManager.ExecuteTransaction(writeRegister);
        }

        /// <summary>
        ///  Helper method to update the input register of a NanoDAC+ chip
        /// </summary>
        /// <param name="chip">The chip object</param>
        private void UpdateInputRegisters(NanoDACChip chip)
        {
            DeviceSequenceTransaction applySettingsSequence = null;
            // A chip without a registered apply-settings sequence ends the whole LDAC sequence
            // here, before any LDAC register is written.
            if (!chip.Sequences.TryGetSequence(DeviceSequenceId.ApplySettingsSequence, out applySettingsSequence))
                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve sequence for NanoDAC");

            TransactionManager.ExecuteTransaction(applySettingsSequence);
            applySettingsSequence.TryThrow();
        }

    }
}
