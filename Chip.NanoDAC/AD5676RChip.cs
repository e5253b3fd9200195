/*
 * Sets up a NanoDAC chip whose 24-bit frame carries a 4-bit command, a 4-bit DAC address and 16
 * data bits, with two permitted write commands. Parameter initialization calls the base setup and
 * then adds a GPIO port with three named pins.
 */
using AnalogDevices.Csa;
using AnalogDevices.Csa.Classes;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.CommonRegisters;
using AnalogDevices.Csa.Evaluation.Devices.Interfaces;
using AnalogDevices.Csa.Validation;

namespace Chip.NanoDAC
{
    public sealed class AD5676RChip : NanoDACChip
    {
        public AD5676RChip()
        {
            myInputShiftRegister = new InputShiftRegister();
            myInputShiftRegister.AddressWidth = 8;
            myInputShiftRegister.DataWidth = 16;
            // Layout: data in bits 0-15, address in 16-19, command in 20-23. For example, address
            // byte 0x32 yields command 3 and DAC address 2.
            myInputShiftRegister.DataWord = new InputShiftRegisterField(16, 0);
            myInputShiftRegister.DacAddressWord = new InputShiftRegisterField(4, 16);
            myInputShiftRegister.CommandWord = new InputShiftRegisterField(4, 20);

            // Define valid commands
            CommandsValidator = new VirtualEnumerationValidator<int>(new[]
            {
            new EnumerationElement<int>(WriteToInputRegister.description, WriteToInputRegister.commandByte),
            new EnumerationElement<int>(WriteToAndUpdateDacRegister.description, WriteToAndUpdateDacRegister.commandByte)
            });
        }

        protected override void InitializeParameters()
        {
            SetupChip();

            // The names are ordered GAIN, LDAC, RESET here, so Data = 6 (binary 110) sets bits 1
            // and 2, again the list positions of LDAC and RESET. The range 0-7 covers three bits.
            var gpioPort0 = new GpioPort(this, 0, "", "NanoDACPorts", 0, 7, new[] { "GAIN", "LDAC", "RESET" }) { Direction = 0, Data = 6 };
            AddPort(gpioPort0);
        }
    }
}
