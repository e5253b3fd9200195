/*
 * Issues a software LDAC for a single channel parsed from the transaction Name. Input registers
 * are refreshed first through the chip's UpdateAllInputRegisters sequence. The LDAC trigger then
 * goes either as a per-channel bit in Software_LDAC or as zero to the channel's own register.
 * Finally the clean input-value parameter is mirrored into chip.DacRegisters.
 */
using System.Linq;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.Tables;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Transactions;

namespace Chip.NanoDAC
{
    [ContextName("SoftwareLdac4")]
    public class SoftwareLdacSequence4 : DeviceSequenceTransaction
    {
        private WriteRegisterTransaction writeRegister;

        protected override void DoInvoke()
        {

            // Context must be a NanoDACChip; the as-cast gives null otherwise, and the member
            // accesses below need a chip.
            NanoDACChip chip = Context as NanoDACChip;
            Init();
            int channel = int.Parse(Name.Substring(13));
            var dacRegisters = chip.DacRegisters;
            var internalRegisters = chip.MemoryMap.RegisterMaps.Where(p => p.Name.Equals("Internal_Registers")).FirstOrDefault();
            var softwareLdacRegister = internalRegisters.Registers.Where(p => p.Name.Equals("DAC" + channel + "_Software_LDAC")).FirstOrDefault();

            UpdateInputRegisters(chip);

            // SoftwareLdacBitmask or the listed GenericID selects the shared bitmask register;
            // every other chip uses the per-channel register.
            if (chip.SoftwareLdacBitmask || chip.GenericID == "AD5676R_WLCSP")
            {
                softwareLdacRegister = internalRegisters.Registers.Where(p => p.Name.Equals("Software_LDAC")).FirstOrDefault();
                // Channel 0 writes 1, and channel 7 writes 128 (10000000b).
                int data = 1 << channel; //1<<2 = 100b (DAC2 select)
                DoWrite(softwareLdacRegister.Address, data);
            }
            else
            { //launch soft load
                DoWrite(softwareLdacRegister.Address, 0);
            }

            //update GUI dac regs with input regs
            foreach (var item in chip.Parameters)
            {
                for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
                {
                    // The name must match exactly and IsDirty must be false for the register model
                    // to be updated.
                    if (item.Name.Equals("Input_Value_DAC" + channel) && !item.IsDirty)
                    {
                        dacRegisters[channel].Data = int.Parse(item.Data.ToString());
                        break;
                    }
                }
            }
        }

        private void Init()
        {
            if (writeRegister == null)
            {
                writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
            }

            // Reset on every invocation so the reused transaction follows the current Context.
            writeRegister.Context = Context;
        }

        private void DoWrite(int address, System.Numerics.BigInteger data)
        {
            writeRegister.Address = address;
            writeRegister.Data = data;
            TransactionManager.ExecuteTransaction(writeRegister);
        }

        private void UpdateInputRegisters(NanoDACChip chip)
        {
            DeviceSequenceTransaction sequence = null;
            // Throws before any write when the chip has no sequence registered for
            // UpdateAllInputRegisters.
            if (!chip.Sequences.TryGetSequence(DeviceSequenceId.UpdateAllInputRegisters, out sequence))
            {
                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve sequence for NanoDAC");
            }

            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
        }
    }
}
