/*
 * Performs a hardware LDAC update on the chip in context. It first runs the chip's input-register
 * readback sequence. It then drives the LDAC GPIO parameter low and then high, writing the GPIOs
 * after each change. Finally it copies each channel's input value into the matching DAC register
 * unless that channel's LDAC mask is set. Init must run before DoWriteGpio, because the GPIO
 * sequence is created there and reused.
 */
using System;
using System.Linq;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Devices;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.Devices.Sequences.Standard;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.EvaluationControlSystem;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Transactions;
using AnalogDevices.Csa.Exceptions;

namespace Chip.NanoDAC
{
    [ContextName("HardwareLdac")]
    public class HardwareLdacSequence : DeviceSequenceTransaction
    {
        WriteGpiosSequence writeGpios;
        protected override void DoInvoke()
        {
            var chip = Context as NanoDACChip;
            VirtualParameter<int>[] DacRegisters = chip.DacRegisters;
            // Runs before the pulse so the values copied into the DAC registers below come from
            // the readback. If that sequence cannot be resolved or records an error, the method
            // throws and no pulse is sent.
            UpdateInputRegisters(chip);        //Call out to the GUI sequence to make sure the current values from Input register on GUI is current

            Init();
            ((DeviceParameterBase<bool>)chip.Parameters.Where(p => p.Name.Equals("LDAC")).FirstOrDefault()).Data = false;
            DoWriteGpio();
            ((DeviceParameterBase<bool>)chip.Parameters.Where(p => p.Name.Equals("LDAC")).FirstOrDefault()).Data = true;
            DoWriteGpio();
            foreach (IDeviceParameter parameter in chip.Parameters)
            {
                for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
                {
                    // Each parameter name can match at most one channel index, and only non-dirty
                    // input values are copied.
                    if (parameter.Name.Equals("Input_Value_DAC" + i.ToString()) && parameter.IsDirty == false)
                    {
                        IDeviceParameter LDAC_Mask = chip.Parameters.Where(p => p.Name.Equals("LDAC_Mask_DAC" + i.ToString())).FirstOrDefault();
                        // A missing mask parameter counts as unmasked. Example: Input_Value_DAC2
                        // holding 1234 with LDAC_Mask_DAC2 false sets DacRegisters[2] to 1234,
                        // while a true mask leaves it unchanged.
                        if (LDAC_Mask == null || LDAC_Mask.Data.Equals(false))
                        {
                            DacRegisters[i].Data = int.Parse(parameter.Data.ToString());
                        }
                    }
                }
            }
        }


        private void Init()
        {
            if (writeGpios == null)
            {
                writeGpios = TransactionManager.TransactionBroker.Create<WriteGpiosSequence>();
            }
            // The sequence is created once, but its context is reassigned on every call so each
            // write targets this sequence's current chip.
            writeGpios.Context = Context;
        }

        private void DoWriteGpio()
        {
            TransactionManager.ExecuteTransaction(writeGpios);
        }
        
        private void UpdateInputRegisters(NanoDACChip chip)
        {
            DeviceSequenceTransaction readbackSequence = null;
            if (!chip.Sequences.TryGetSequence(NanoDACSequenceId.ReadbackInputRegister, out readbackSequence))
            {
                throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve sequence for NanoDAC");
            }
            TransactionManager.ExecuteTransaction(readbackSequence);
            readbackSequence.TryThrow();
        }
    }
}
