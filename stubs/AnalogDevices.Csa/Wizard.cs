// Stand-in for the evaluation host SDK (AnalogDevices.Csa): wizards and their view models, run the way the
// host runs them (Initialize, the user's entries, then ExecuteWizardAction). Not the real SDK.
using System;
using System.Collections.Generic;
using System.Linq;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Wizard.ViewModels;

namespace AnalogDevices.Csa.Evaluation.Wizard
{
    public interface IWizardController
    {
        void Initialize(WizardViewModel wizard);

        void Dispose(WizardViewModel wizard);

        void ParameterDataChanged(WizardStepParameterViewModel parameter);

        bool ValidateStep(WizardStepViewModel step);

        object StepControl(WizardStepViewModel step);

        bool ExecuteWizardAction(WizardViewModel wizard);
    }

    public class Wizard
    {
        public static readonly Wizard None = new Wizard("None", null, null);

        public Wizard(string id, DeviceBase device, Type controllerType)
        {
            this.Id = id;
            this.Device = device;
            this.ControllerType = controllerType;
        }

        public string Id { get; }

        public DeviceBase Device { get; }

        public Type ControllerType { get; }

        /// <summary>
        /// Gets the parameter names of each step.
        /// </summary>
        public List<List<string>> Steps { get; } = new List<List<string>>();

        /// <summary>
        /// Refreshes the open wizard's view models; they read through to the device parameters, so there is nothing to copy.
        /// </summary>
        public void UpdateWizardViewModels()
        {
        }

        /// <summary>
        /// Runs the wizard: the controller's Initialize, the user's entries, then its ExecuteWizardAction.
        /// </summary>
        public bool Run(Action<WizardViewModel> enterValues)
        {
            var viewModel = new WizardViewModel(this.Device, this.Steps.Select(names =>
                new WizardStepViewModel(names.Select(n => new WizardStepParameterViewModel(this.Device.Parameters.First(p => p.Name == n))).ToList())).ToList());
            var controller = (IWizardController)Activator.CreateInstance(this.ControllerType);
            controller.Initialize(viewModel);
            enterValues(viewModel);
            var done = viewModel.Steps.All(controller.ValidateStep) && controller.ExecuteWizardAction(viewModel);
            controller.Dispose(viewModel);
            return done;
        }
    }
}

namespace AnalogDevices.Csa.Evaluation.Wizard.ViewModels
{
    public class WizardViewModel
    {
        public WizardViewModel(DeviceBase device, List<WizardStepViewModel> steps)
        {
            this.Device = device;
            this.Steps = steps;
        }

        public DeviceBase Device { get; }

        public List<WizardStepViewModel> Steps { get; }
    }

    public class WizardStepViewModel
    {
        public WizardStepViewModel(List<WizardStepParameterViewModel> parameters)
        {
            this.Parameters = parameters;
        }

        public List<WizardStepParameterViewModel> Parameters { get; }
    }

    public class WizardStepParameterViewModel
    {
        public WizardStepParameterViewModel(IDeviceParameter parameter)
        {
            this.Parameter = parameter;
        }

        public IDeviceParameter Parameter { get; }

        public string Name => this.Parameter.Name;

        public bool IsHidden { get; set; }
    }

    public static class WizardParameterExtensions
    {
        public static WizardStepParameterViewModel GetWizardParameter(this IEnumerable<WizardStepParameterViewModel> parameters, string name) =>
            parameters.First(p => p.Name == name);
    }
}
