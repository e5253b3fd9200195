// Stand-in for the evaluation host SDK (AnalogDevices.Csa): a chip's GPIO ports, their pin parameters and
// the controller ports a board maps them onto. Not the real SDK; written from what the plug-ins call.
using System.Collections.Generic;
using System.Linq;
using AnalogDevices.Csa.Constructs;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.CommonRegisters;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Hardware;

namespace AnalogDevices.Csa.Evaluation.Device
{
    public interface IGpioPortProvider
    {
        IEnumerable<GpioPort> Ports { get; }
    }
}

namespace AnalogDevices.Csa.Evaluation.Constructs.Collections
{
    /// <summary>
    /// One chip pin of a port group mapped onto GPIO bit <see cref="Gpio"/> of a controller connector.
    /// </summary>
    public record PortMapping(string ConnectorPattern, string Group, int Gpio, string Pin);

    public class PortMappingCollection : List<PortMapping>
    {
    }
}

namespace AnalogDevices.Csa.Constructs
{
    /// <summary>
    /// A controller port as the mapped chip pins drive it; dirty while it differs from what the controller last received.
    /// </summary>
    public class PortRoot
    {
        private readonly SdpController.ControllerPort port;
        private readonly List<(int Gpio, DeviceParameterBase<bool> Pin)> pins;

        public PortRoot(SdpController.ControllerPort port, List<(int Gpio, DeviceParameterBase<bool> Pin)> pins)
        {
            this.port = port;
            this.pins = pins;
        }

        public int Index => this.port.Index;

        public int Direction => this.pins.Aggregate(0, (mask, p) => mask | (1 << p.Gpio));

        public int Data => this.pins.Aggregate(0, (data, p) => data | ((p.Pin.Data ? 1 : 0) << p.Gpio));

        public bool IsDirty => this.port.SentDirection != this.Direction || this.port.SentData != this.Data;
    }
}

namespace AnalogDevices.Csa.Evaluation.Chips.CommonRegisters
{
    /// <summary>
    /// A chip's GPIO port: one bool parameter a pin name, bit i of <see cref="Data"/>.
    /// </summary>
    public class GpioPort
    {
        private readonly DeviceBase device;

        public GpioPort(DeviceBase device, int index, string name, string group, int minimum, int maximum, string[] pinNames)
        {
            this.device = device;
            this.Index = index;
            this.Name = name;
            this.Group = group;
            this.Pins = pinNames.Select((pin, bit) => (DeviceParameterBase<bool>)new GpioPin(this, pin, bit)).ToList();
        }

        public int Index { get; }

        public string Name { get; }

        public string Group { get; }

        public int Direction { get; set; }

        public int Data { get; set; }

        public List<DeviceParameterBase<bool>> Pins { get; }

        /// <summary>
        /// Gets the controller ports the board maps this port's group onto, one a connector.
        /// </summary>
        public IEnumerable<PortRoot> MappedSourcePortRoots
        {
            get
            {
                var board = (this.device as ChipBase)?.Board;
                if (!(board?.Controller is SdpController controller))
                {
                    return Enumerable.Empty<PortRoot>();
                }

                return board.PortMappings
                    .Where(m => m.Group == this.Group && this.Pins.Any(p => p.Name == m.Pin))
                    .GroupBy(m => controller.FindPort(m.ConnectorPattern))
                    .Select(g => new PortRoot(g.Key, g.Select(m => (m.Gpio, this.Pins.First(p => p.Name == m.Pin))).ToList()))
                    .ToList();
            }
        }

        private sealed class GpioPin : DeviceParameterBase<bool>
        {
            private readonly GpioPort port;
            private readonly int bit;

            public GpioPin(GpioPort port, string name, int bit)
                : base(name, name, false, null)
            {
                this.port = port;
                this.bit = bit;
            }

            protected override bool GetData() => ((this.port.Data >> this.bit) & 1) == 1;

            protected override void SetData(bool value) =>
                this.port.Data = value ? this.port.Data | (1 << this.bit) : this.port.Data & ~(1 << this.bit);
        }
    }
}
