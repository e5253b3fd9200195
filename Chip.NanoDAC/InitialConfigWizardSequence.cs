/*
 * Applies the GainSelector choice to the device. Index 0 becomes false or 0, and any other index
 * becomes true or 1. With showSoftwareGainBlock off, the boolean GAIN parameter is set and the
 * GPIO write sequence runs. With it on, the Gain bit field is set and the chip's
 * update-all-input-registers sequence runs. Init must run first so the helper transactions exist
 * and target this Context.
 */
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Transactions;
using System;
using System.Linq;

namespace Chip.NanoDAC
{
	[ContextName("InitialConfigWizard")]
	public class InitialConfigWizardSequence : DeviceSequenceTransaction
	{
		protected override void DoInvoke()
		{
			NanoDACChip device = Context as NanoDACChip;
			this.Init();
			IDeviceParameter gain = device.Parameters.Where((IDeviceParameter p) => p.Name.Equals("GainSelector")).FirstOrDefault();
			DeviceParameterBase<int> gainIndicator = (DeviceParameterBase<int>)device.Parameters.Where((IDeviceParameter p) => p.Name.Equals("OutputGainIndicator")).FirstOrDefault();
			// GainSelector's Data serves both as the key into NanoDACConstants.GainEnum for the
			// indicator and as the branch test below.
			gainIndicator.Data = NanoDACConstants.GainEnum[(int)gain.Data];
			if ((int)gain.Data == 0)
			{
				// Name lookups are exact and case-sensitive, so "GAIN" (a bool parameter, written
				// by the GPIO sequence) and "Gain" (an int bit field, written by the register
				// sequence) are different parameters.
				if (!device.showSoftwareGainBlock)
				{
					gain = device.Parameters.Where((IDeviceParameter p) => p.Name.Equals("GAIN")).FirstOrDefault();
					((DeviceParameterBase<bool>)gain).Data = false;
					this.DoWriteGpio();
					return;
				}
				gain = device.Parameters.Where((IDeviceParameter p) => p.Name.Equals("Gain")).FirstOrDefault();
				((BitField<int>)gain).Data = 0;
				this.DoWriteAll(device);
				return;
			}
			else
			{
				if (!device.showSoftwareGainBlock)
				{
					gain = device.Parameters.Where((IDeviceParameter p) => p.Name.Equals("GAIN")).FirstOrDefault();
					((DeviceParameterBase<bool>)gain).Data = true;
					this.DoWriteGpio();
					return;
				}
				gain = device.Parameters.Where((IDeviceParameter p) => p.Name.Equals("Gain")).FirstOrDefault();
				((BitField<int>)gain).Data = 1;
				this.DoWriteAll(device);
				return;
			}
		}

		/// <summary>
		/// Creates each helper transaction once per instance but re-points it at the current
		/// Context on every call, so a reused sequence acts on the device it is bound to now.
		/// </summary>
		private void Init()
		{
			if (this.writeGpios == null)
			{
				this.writeGpios = TransactionManager.TransactionBroker.Create<WriteGpiosSequence>();
			}
			this.writeGpios.Context = base.Context;
			if (this.writeRegister == null)
			{
				this.writeRegister = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();
			}
			this.writeRegister.Context = base.Context;
		}

		private void DoWriteGpio()
		{
			TransactionManager.ExecuteTransaction(this.writeGpios);
		}

		private void DoWriteAll(StandardMemoryChip chip)
		{
			try
			{
				DeviceSequenceTransaction seq = null;
				// Throws a resolve exception if the chip has no UpdateAllInputRegisters sequence;
				// otherwise runs it and calls TryThrow on it afterwards.
				if (!chip.Sequences.TryGetSequence(DeviceSequenceId.UpdateAllInputRegisters, out seq))
				{
					throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve sequence for NanoDAC");
				}
				TransactionManager.ExecuteTransaction(seq);
				seq.TryThrow();
			}
			catch
			{
				throw;
			}
		}

		private WriteGpiosSequence writeGpios;

		private WriteRegisterTransaction writeRegister;
	}
}
