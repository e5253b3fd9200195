/*
 * Runs the software-LDAC step for one DAC channel. First the chip's update-all-input-registers
 * sequence runs. Then a register found by name in Internal_Registers is written. Last, the
 * channel's DacRegisters entry is synced from its input-value parameter. Init must run before
 * DoWrite so the shared write transaction exists and targets this Context.
 */
using System;
using System.Linq;
using System.Numerics;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Transactions;

namespace Chip.NanoDAC
{
	[ContextName("SoftwareLdac10")]
	public class SoftwareLdacSequence10 : DeviceSequenceTransaction
	{
		protected override void DoInvoke()
		{
			var device = this.Context as NanoDACChip;
			this.Init();
			// Channel is the integer formed by the characters of Name from index 13 on;
			// Int32.Parse throws if that remainder is not a number.
			int channel = Int32.Parse(Name.Substring(13));

			VirtualParameter<int>[] dacRegisters = device.DacRegisters;

			IRegisterMap internalRegisters = device.MemoryMap.RegisterMaps.Where(p =>
				p.Name.Equals("Internal_Registers")).FirstOrDefault();
			IRegister softwareLdacRegister = internalRegisters.Registers.Where(p =>
				p.Name.Equals("DAC" + channel.ToString() + "_Software_LDAC")).FirstOrDefault();

			UpdateInputRegisters(device);

			// Bitmask devices get one bit set in the shared Software_LDAC register, e.g. channel 3
			// gives 1 << 3 = 8; other devices get 0 written to their own DAC{n}_Software_LDAC
			// register.
			if (device.SoftwareLdacBitmask || device.GenericID == "AD5676R_WLCSP")
			{
				softwareLdacRegister = internalRegisters.Registers.Where(p =>
					p.Name.Equals("Software_LDAC")).FirstOrDefault();

				int singleDac_Software_LDAC_Data = 1 << channel;

				DoWrite(softwareLdacRegister.Address, singleDac_Software_LDAC_Data);
			}
			else
				DoWrite(softwareLdacRegister.Address, 0);

			// DacRegisters[channel] takes the value of the Input_Value_DAC{channel} parameter only
			// when that parameter is not dirty, parsed back from its string form.
			foreach (IDeviceParameter parameter in device.Parameters)
			{
				for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
				{
					if (parameter.Name.Equals("Input_Value_DAC" + channel.ToString()) && !parameter.IsDirty)
					{
						dacRegisters[channel].Data = Int32.Parse(parameter.Data.ToString());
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
			this.writeRegister.Context = base.Context;
		}

		private void DoWrite(int address, BigInteger data)
		{
			// One transaction object serves every write, so Address and Data are set afresh before
			// each execute.
			this.writeRegister.Address = address;
			this.writeRegister.Data = data;
			TransactionManager.ExecuteTransaction(this.writeRegister);
		}


		private void UpdateInputRegisters(NanoDACChip chip)
		{
			DeviceSequenceTransaction seq = null;
			if(!chip.Sequences.TryGetSequence(DeviceSequenceId.UpdateAllInputRegisters, out seq))
			{
				throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve sequence for NanoDAC");
			}
			TransactionManager.ExecuteTransaction(seq);
			seq.TryThrow();
		}

		private WriteRegisterTransaction writeRegister;
	}
}
