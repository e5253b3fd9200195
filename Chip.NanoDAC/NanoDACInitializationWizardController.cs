/*
 * Wizard controller that shows the gain selector only when the device has a gain parameter. Its
 * action runs the device's "InitialConfigWizard" sequence and reports success as a bool. The other
 * interface members do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.Devices.Transactions;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Wizard;
using AnalogDevices.Csa.Evaluation.Wizard.ViewModels;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Transactions;

namespace Chip.NanoDAC
{
	public class NanoDACInitializationWizardController : IWizardController
	{
		List<WizardStepParameterViewModel> wizardParameters;
		WizardStepParameterViewModel gainSelector;

		public void Initialize(WizardViewModel wizard)
		{
			// Collects the parameters of every step into one flat list, so the lookup finds
			// GainSelector on any step.
			wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();

			gainSelector = wizardParameters.GetWizardParameter("GainSelector");

			gainSelector.IsHidden = false;

			// Checks both spellings, because Equals is case-sensitive. The selector stays visible
			// if either parameter exists.
			var nanoGain = wizard.Device.Parameters.Where(p => p.Name.Equals("GAIN")).FirstOrDefault();
			var nanoGainSoftware = wizard.Device.Parameters.Where(p => p.Name.Equals("Gain")).FirstOrDefault();
			if (nanoGain == null && nanoGainSoftware == null)
			{
				gainSelector.IsHidden = true;
			}
		}
		public void Dispose(WizardViewModel wizard)
		{
		}

		public void ParameterDataChanged(WizardStepParameterViewModel parameter)
		{
		}

		public bool ValidateStep(WizardStepViewModel step)
		{
			// Every step is accepted.
			return true;
		}

		public object StepControl(WizardStepViewModel step)
		{
			// Null supplies no custom control for any step.
			return null;
		}

		public bool ExecuteWizardAction(WizardViewModel wizard)
		{
			try
			{
				DeviceSequenceTransaction initialConfig;

				// A missing sequence throws here and is caught below, so the result is false.
				if (!wizard.Device.Sequences.TryGetSequence("InitialConfigWizard", out initialConfig))
				{
					throw new Exception<ResolveExceptionArgs>(
						new ResolveExceptionArgs { }, "Could not resolve reset sequence for NanoDAC");
				}

				//Issue the transaction:
				TransactionManager.ExecuteTransaction(initialConfig);

				//Attempt to throw it
				initialConfig.TryThrow();
			}
			catch
			{
				// Any failure during lookup, execution or TryThrow becomes false rather than an
				// exception.
				return false;
			}

			return true;
		}
	}
}
