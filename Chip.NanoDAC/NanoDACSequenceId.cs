using AnalogDevices.Csa.Evaluation.Devices.Sequences;

namespace Chip.NanoDAC
{
    /// <summary>
    /// Ids of the NanoDAC sequences that are looked up by id.
    /// </summary>
    public static class NanoDACSequenceId
    {
        /// <summary>
        /// Writes the changed settings to the chip: the host's ApplySettings sequence under the NanoDAC name.
        /// </summary>
        public static readonly DeviceSequenceId ApplySettings = DeviceSequenceId.ApplySettingsSequence;

        /// <summary>
        /// Reads the input registers back from the chip.
        /// </summary>
        public static readonly DeviceSequenceId ReadbackInputRegister = new DeviceSequenceId(0x100);
    }
}
