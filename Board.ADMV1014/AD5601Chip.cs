using System;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Parameters.Converters;
using AnalogDevices.Csa.Validation;
using AnalogDevices.Csa.UI;

namespace Board.ADMV1014
{
    /// <summary>
    /// Write-only memory chip class for the AD5601 DAC.
    /// </summary>
    public sealed class AD5601Chip : WriteOnlyMemoryChip
    {
        #region Constant Members
        /// <summary>
        /// Used as both the display name and the unique id, and looked up by that id inside the
        /// conversion binding.
        /// </summary>
        private const string Vctrl_VoltageID = "VCTRL_Voltage";
        #endregion

        public AD5601Chip()
            : base(new AdiSpiRegisterController(true, 0x0000, 16))
        {

        }
        #region IInitialize implementation

        /// <summary>
        /// Overridable method that is called when the object initializes parameters.
        /// </summary>
        protected override void InitializeParameters()
        {
            base.InitializeParameters();
            // Create chip specific parameters
            CreateChipParameters();
            setupParameterChange();
            // Update the virtual parameter bindings to enable calculation to work
            InternalParameterBindings.RefreshBindings();
        }
        /// <summary>
        /// Creation of parameters that are chip specific (i.e. not part of the MemoryMap)
        /// </summary>
        private void CreateChipParameters()
        {
            // This parameter represents the DAC output voltage
            VirtualParameter<decimal> VCtrlVoltageParameter = new VirtualParameter<decimal>(Vctrl_VoltageID, Vctrl_VoltageID, 0.0m,
                new VirtualRangeValidator<decimal>(0m, 3287.109375m), Widgets.EntryPointTextBox);
            // The validator's upper bound 3287.109375 equals 255 × 12.890625, so any valid voltage
            // rounds to a code that fits in a byte.
            IDeviceParameter dataBitsParameter = this.MemoryMap.Parameters["DataBits"];
            // Two-way conversion at 12.890625 per code, with the forward factor being its inverse,
            // 64/825. Example: 1000 gives 77.58, written as 78, and reads back as 1005.46875.
            // Exact halves round to the even code.
            InternalParameterBindings.CreateBinding(dataBitsParameter,
                VCtrlVoltageParameter,
                new ActionConverter((provider, consumer) => { byte writeVal = (byte)Math.Round(0.0775757575757575757575757576m * provider.GetData<decimal>(VCtrlVoltageParameter.UniqueId), MidpointRounding.ToEven); consumer.SetData(dataBitsParameter.UniqueId, writeVal); },
                    (provider, consumer) => { decimal writeVal = 12.890625m * provider.GetData<byte>(dataBitsParameter.UniqueId); consumer.SetData(VCtrlVoltageParameter.UniqueId, writeVal); }));

            // Add the parameter to the set of known chip specific parameters
            this.InternalParameters.Add(VCtrlVoltageParameter);
        }

        private void parameter_DataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            
        }

        private void setupParameterChange()
        {

        }
        #endregion
    }
}
