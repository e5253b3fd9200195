/*
 * Pairs a command's display text with its integer command code, both held in public fields set by
 * the constructor.
 */
using AnalogDevices.Csa.Classes;

namespace Chip.NanoDAC
{
    public class CommandDefinitions
    {
        public string description;
        public int commandByte;

        public CommandDefinitions(string desc, int cmd)
        {
            description = desc;
            commandByte = cmd;
        }
    }
}
