/*
 * Returns the chip's parameter model to reset defaults and pushes them to the device. DoInvoke
 * clears Internal_Ref_En, then resets the part in one of two ways. If a Software_Reset_Word
 * parameter exists, it runs the SoftwareResetWord sequence; otherwise it sets Software_Reset_Bit
 * to 1, applies settings, clears it to 0 and applies again. It then zeroes the per-channel input,
 * LDAC mask and power-mode parameters plus the reference and gain settings. Each DAC register
 * model gets zero or midscale, depending on RSTSEL. A final apply-settings pass makes the device
 * match the model.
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
using AnalogDevices.Csa.Evaluation;

namespace Chip.NanoDAC
{
    /// <summary>
    /// -------------------------------------------------------------------
    /// <para>Applies the settings of the Software Reset</para>
    /// </summary>
    [ContextName("SoftwareReset")]
    public class SoftwareResetSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Both cached transactions are created once by Init and rebound to the current Context on
        /// every invocation.
        /// </summary>
        private WriteRegisterTransaction writeRegister;
        private WriteBitfieldTransaction writeBitfield;

        protected override void DoInvoke()
        {
            NanoDACChip chip = Context as NanoDACChip;
            Init();

            var dac = chip.DacRegisters;

            (chip.Parameters.Where(p => p.Name.Equals("Internal_Ref_En")).FirstOrDefault() as BitField<int>)?.Data = 0;

            // Only the presence of a Software_Reset_Word parameter chooses the path; its value is
            // not read here.
            if (chip.Parameters.Where(p => p.Name.Equals("Software_Reset_Word")).FirstOrDefault() != null)
            {  //NanoDAC and NanoDAC+
                ApplySoftwareResetWordSequence(chip);
            }
            else
            {   // NanoDAC+ 12bit devices
                // This path needs a Software_Reset_Bit parameter of type BitField<byte>; otherwise
                // the accesses below throw.
                var resetBit = chip.Parameters.Where(p => p.Name.Equals("Software_Reset_Bit")).FirstOrDefault(); ;
                (resetBit as BitField<byte>).Data = 1;
                // Each apply-settings pass sends the bit's current value, so the device first sees
                // the bit set and then cleared.
                ApplySettingsSequence(chip);

                (resetBit as BitField<byte>).Data = 0;
                ApplySettingsSequence(chip);
            }

            int data = 0;
            var selector = chip.Parameters.Where(p => p.Name.Equals("RSTSEL")).FirstOrDefault();
            // When RSTSEL is present, it must be a DeviceParameterBase<bool>. True selects
            // midscale as the reset code; false or absent keeps zero.
            if (selector != null && ((DeviceParameterBase<bool>)selector).Data)
            {
                // Half of full scale: a Resolution of 16 gives 2^16 = 65536, so data = 32768. For
                // 12 bits, 4096 / 2 = 2048.
                data = (int)Math.Pow(2, chip.Resolution)/2 ;
            }

            // Each parameter's name is compared against every channel index from 0 to MaxChannels
            // - 1. Every match is cast to the type its name implies, so a parameter of another
            // type throws.
            foreach (var reg in chip.Parameters)
            {
                for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
                {
                    if (reg.Name.Equals("Input_Value_DAC" + i))
                    {
                        (reg as BitField<BigInteger>).Data = 0;
                        // The DAC register model receives the zero or midscale code, while the
                        // Input_Value parameter itself is set to zero.
                        dac[i].Data = data;
                    }
                    // Software LDAC
                    if (reg.Name.Equals("LDAC_Mask_DAC" + i))
                    {
                        (reg as BitField<Boolean>).Data = false;
                    }
                    // Power mode
                    if(reg.Name.Equals("Power_Mode_DAC" + i))
                    {
                        (reg as BitField<int>).Data = 0;
                    }
                }
                // Internal reference
                if (reg.Name.Equals("Internal_Ref_En"))
                {
                    ((BitField<int>)reg).Data = 0;
                }

                // Gain 
                if (reg.Name.Equals("Gain"))
                {
                    ((BitField<int>)reg).Data = 0;
                }
                // GainSelector is a VirtualParameter<int> rather than a BitField, so it needs its
                // own cast.
                if (reg.Name.Equals("GainSelector"))
                {
                    ((VirtualParameter<int>)reg).Data = 0;

                }
            }
            // Update the DACs and other registers
            ApplySettingsSequence(chip);
        }

        /// <summary>
        /// Looks up the SoftwareResetWord sequence by name and runs it. If the chip has no such
        /// sequence, it throws an Exception&lt;ResolveExceptionArgs&gt;.
        /// </summary>
        private void ApplySoftwareResetWordSequence(NanoDACChip chip)
        {
            try
            {
                DeviceSequenceTransaction applySoftwareResetWordSequence = null;
                if (!chip.Sequences.TryGetSequence("SoftwareResetWord", out applySoftwareResetWordSequence))
                    throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve applySettings sequence for NanoDAC+");

                TransactionManager.ExecuteTransaction(applySoftwareResetWordSequence);
                applySoftwareResetWordSequence.TryThrow();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the chip's registered apply-settings sequence, which sends the current parameter
        /// model to the device. It is static because it uses only the chip passed in.
        /// </summary>
        private static void ApplySettingsSequence(NanoDACChip chip)
        {
            try
            {
                DeviceSequenceTransaction applySettingsSequence = null;
                if (!chip.Sequences.TryGetSequence(DeviceSequenceId.ApplySettingsSequence, out applySettingsSequence))
                    throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve applySettings sequence for NanoDAC+");

                TransactionManager.ExecuteTransaction(applySettingsSequence);
                applySettingsSequence.TryThrow();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates each write transaction at most once per instance, but sets both Contexts on
        /// every call.
        /// </summary>
        private void Init()
        {
            if (writeRegister == null)
                writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();

            if (writeBitfield == null)
                writeBitfield = TransactionManager.TransactionBroker.Create<WriteBitfieldTransaction>();

            writeRegister.Context = Context;
            writeBitfield.Context = Context;
        }

        private void DoWrite(int address, BigInteger data)
        {
            this.writeRegister.Address = address;
            this.writeRegister.Data = data;
            TransactionManager.ExecuteTransaction(writeRegister);
        }
    }
}
