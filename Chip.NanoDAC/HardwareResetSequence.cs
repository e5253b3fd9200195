/*
 * Emulates a hardware reset of the chip in context. The RESET GPIO parameter is driven low and
 * then high, with a GPIO write after each change. The cached parameter model is then returned to
 * post-reset values, and the apply-settings sequence pushes those values out. DAC registers reset
 * to zero, or to half scale when RSTSEL is set, while the input-value fields are always cleared to
 * zero. Init must precede DoWriteGpio, since the GPIO sequence is created lazily there.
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
    [ContextName("Reset")]
    public class HardwareResetSequence : DeviceSequenceTransaction
    {
        WriteGpiosSequence writeGpios;
        protected override void DoInvoke()
        {
            var chip = Context as NanoDACChip;
            VirtualParameter<int>[] DacRegisters = chip.DacRegisters;
            Init();
            IDeviceParameter parameter = chip.Parameters.Where(p => p.Name.Equals("RESET")).FirstOrDefault();
            // When no RESET parameter exists, both pulse steps are skipped and only the model
            // reset and apply-settings step run.
            if (parameter != null)
            {
                ((DeviceParameterBase<bool>)parameter).Data = false;
                DoWriteGpio();
            }

            parameter = chip.Parameters.Where(p => p.Name.Equals("RESET")).FirstOrDefault();
            if (parameter != null)
            {
                ((DeviceParameterBase<bool>)parameter).Data = true;
                DoWriteGpio();
            }

            int Input_value = 0;
            var RSTSEL = chip.Parameters.Where(p => p.Name.Equals("RSTSEL")).FirstOrDefault();
            if (RSTSEL != null && ((DeviceParameterBase<bool>)RSTSEL).Data == true)
            {
                // This is half scale of the resolution: 16 bits gives 2^16 = 65536, halved to
                // 32768. A resolution of 31 or more pushes the power past int range, so
                // Convert.ToInt32 throws OverflowException.
                Input_value = Convert.ToInt32(Math.Pow(2, chip.Resolution)) / 2;
            }
            foreach (IDeviceParameter p in chip.Parameters)
            {
                // Every parameter is checked against each channel's three names. The casts assume
                // each field has exactly the listed type; a mismatch throws InvalidCastException
                // and stops the reset before settings are applied.
                for(int i = 0; i < NanoDACConstants.MaxChannels; i++)
                {
                    if(p.Name.Equals("Input_Value_DAC"+ i.ToString()))
                    {
                        ((BitField<System.Numerics.BigInteger>)p).Data = 0;
                        DacRegisters[i].Data = Input_value;
                    }
                    if(p.Name.Equals("LDAC_Mask_DAC" + i.ToString()))
                    {
                        ((BitField<Boolean>)p).Data = false;
                    }
                    if (p.Name.Equals("Power_Mode_DAC" + i.ToString()))
                    {
                        ((BitField<int>)p).Data = 0;
                    }
                }
                if (p.Name.Equals("Internal_Ref_En"))
                {
                    ((BitField<int>)p).Data = 0;
                }
                // Gain is left unchanged for the one GenericID compared here.
                if (p.Name.Equals("Gain") && chip.GenericID!= "AD5676R_WLCSP")
                {
                    ((BitField<int>)p).Data = 0;
                }
                if (p.Name.Equals("GainSelector"))
                {
                    ((VirtualParameter<int>)p).Data = 0;
                }
                //RSTSEL not cleared since it is not cleared by device
            }
            
            // Runs last so the device receives the values set in the loop above.
            ApplySettingsSequence(chip);
        }

        private void Init()
        {
            if (writeGpios == null)
            {
                writeGpios = TransactionManager.TransactionBroker.Create<WriteGpiosSequence>();
            }
            writeGpios.Context = Context;
        }

        private void DoWriteGpio()
        {
            TransactionManager.ExecuteTransaction(writeGpios);
        }

        private static void ApplySettingsSequence(NanoDACChip chip)
        {
            try
            {
                DeviceSequenceTransaction applySettingsSequence = null;
                // Throws when the chip has no apply-settings sequence registered. TryThrow then
                // raises any error the executed sequence recorded, and the catch passes every
                // exception on unchanged.
                if (!chip.Sequences.TryGetSequence(NanoDACSequenceId.ApplySettings, out applySettingsSequence))
                {
                    throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve applySettings sequence for NanoDAC+");
                }
                TransactionManager.ExecuteTransaction(applySettingsSequence);
                applySettingsSequence.TryThrow();
            }
            catch
            {
                throw;
            }
        }
    }
}
