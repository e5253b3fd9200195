// Stand-in for the evaluation host SDK (AnalogDevices.Csa): devices, chips and boards as the plug-ins
// derive from them. Not the real SDK; written from what the plug-ins call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using AnalogDevices.Csa.Evaluation.Boards;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.CommonRegisters;
using AnalogDevices.Csa.Evaluation.Constructs.Collections;
using AnalogDevices.Csa.Evaluation.Device;
using AnalogDevices.Csa.Evaluation.Device.Interfaces;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Transactions;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.Tables;
using AnalogDevices.Csa.Hardware.Interfaces;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Objects;

namespace AnalogDevices.Csa.Evaluation
{
    /// <summary>
    /// What chips and boards share: parameters, bindings, sequences, wizards and GPIO ports.
    /// </summary>
    public abstract class DeviceBase : IGpioPortProvider, IDisposable
    {
        private readonly List<GpioPort> ports = new List<GpioPort>();

        public string Name { get; set; }

        public ParameterTable InternalParameters { get; } = new ParameterTable();

        public BindingCollection InternalParameterBindings { get; } = new BindingCollection();

        public SequenceCollection Sequences { get; } = new SequenceCollection();

        public List<Wizard.Wizard> Wizards { get; } = new List<Wizard.Wizard>();

        public IEnumerable<GpioPort> Ports => this.ports;

        /// <summary>
        /// Gets the internal parameters and the GPIO pin parameters.
        /// </summary>
        public virtual IEnumerable<IDeviceParameter> Parameters => this.InternalParameters.Concat(this.ports.SelectMany(p => p.Pins));

        public void AddPort(GpioPort port) => this.ports.Add(port);

        public abstract ProtocolHandler LookupHandler(StandardHandlerId handlerId, object connector = null);

        public abstract bool ResolveController(object connector, out IEvalConnector controller);

        public string GetPluginDir(string pluginName) => Path.Combine(AppContext.BaseDirectory, "plugins", pluginName);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected internal virtual void InitializeParameters()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace AnalogDevices.Csa.Evaluation.Chips
{
    public interface IChipFactory
    {
        IEvalConnector Controller { get; }
    }

    /// <summary>
    /// A chip on a board; it reaches the hardware through its board's controller.
    /// </summary>
    public abstract class ChipBase : DeviceBase
    {
        public BoardBase Board { get; internal set; }

        public override ProtocolHandler LookupHandler(StandardHandlerId handlerId, object connector = null) =>
            (this.Board ?? throw new InvalidOperationException($"{this.Name} is on no board")).LookupHandler(handlerId, connector);

        public override bool ResolveController(object connector, out IEvalConnector controller)
        {
            controller = this.Board?.Controller;
            return controller != null;
        }
    }
}

namespace AnalogDevices.Csa.Evaluation.Chips.Standard
{
    using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;

    public class StandardMemoryChip : ChipBase
    {
        public StandardMemoryChip()
        {
            this.MemoryMap = new DeviceMemoryMap(this);
        }

        public StandardMemoryChip(IRegisterController registerController)
            : this()
        {
            this.MemoryMap.InitializeRegisterController(registerController);
        }

        public DeviceMemoryMap MemoryMap { get; }

        public override IEnumerable<IDeviceParameter> Parameters => this.MemoryMap.Parameters.Concat(base.Parameters);

        internal void WriteDirtyRegisters()
        {
            foreach (var register in this.MemoryMap.Registers.Where(r => r.IsDirty).ToList())
            {
                this.WriteRegister(register);
            }
        }

        internal void ReadAllRegisters() => this.ReadRegisters(this.MemoryMap.Registers.ToArray());

        /// <summary>
        /// Writes a register through the controller and marks it in step with the chip.
        /// </summary>
        internal void WriteRegister(Register register)
        {
            this.MemoryMap.RegisterController.WriteRegisters(register);
            register.Clean();
        }

        /// <summary>
        /// Reads registers through the controller into the memory map and marks them in step with the chip.
        /// </summary>
        internal BigInteger[] ReadRegisters(params Register[] registers)
        {
            var values = this.MemoryMap.RegisterController.ReadRegisters(registers);
            for (int i = 0; i < registers.Length; i++)
            {
                registers[i].Data = values[i];
                registers[i].Clean();
            }

            return values;
        }
    }

    public class WriteOnlyMemoryChip : StandardMemoryChip
    {
        public WriteOnlyMemoryChip(IRegisterController registerController)
            : base(registerController)
        {
        }
    }
}

namespace AnalogDevices.Csa.Evaluation.Boards
{
    public class BoardInfo
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A board: its chips, its controller and the mapping of chip ports onto the controller's GPIO.
    /// </summary>
    public class BoardBase : DeviceBase
    {
        public BoardBase(IChipFactory chipFactory)
        {
            this.Controller = chipFactory.Controller;
        }

        public BoardInfo Info { get; } = new BoardInfo();

        public List<ChipBase> Chips { get; } = new List<ChipBase>();

        public IEvalConnector Controller { get; }

        public IHardwareStateControl StateControl => this.Controller as IHardwareStateControl;

        public PortMappingCollection PortMappings { get; } = new PortMappingCollection();

        public void AddChip(ChipBase chip)
        {
            chip.Board = this;
            this.Chips.Add(chip);
        }

        public void AddPortMapping(string connectorPattern, string group, string[][] pins)
        {
            foreach (var pin in pins)
            {
                this.PortMappings.Add(new PortMapping(connectorPattern, group, int.Parse(pin[0].Replace("GPIO", "").Trim()), pin[1]));
            }
        }

        public override ProtocolHandler LookupHandler(StandardHandlerId handlerId, object connector = null) => this.Controller.CreateHandler(handlerId);

        public override bool ResolveController(object connector, out IEvalConnector controller)
        {
            controller = this.Controller;
            return true;
        }

        protected internal virtual void ApplyChipOverrides()
        {
        }
    }

    public class ControllerBoardBase : BoardBase
    {
        public ControllerBoardBase(IChipFactory chipFactory)
            : base(chipFactory)
        {
        }
    }
}

namespace AnalogDevices.Csa.PluginSupport
{
    using AnalogDevices.Csa.Evaluation;

    public static class PluginSupport
    {
        public static BindingSupport GetBindingSupport(DeviceBase device) => new BindingSupport(device);

        public static VirtualParameterSupport GetParameterSupport(DeviceBase device) => new VirtualParameterSupport(device);
    }

    public class BindingSupport
    {
        public BindingSupport(DeviceBase device)
        {
        }
    }

    public class VirtualParameterSupport
    {
        private readonly DeviceBase device;

        public VirtualParameterSupport(DeviceBase device)
        {
            this.device = device;
        }

        public VirtualParameter<bool> CreateBooleanParameter(string name, bool data)
        {
            var parameter = new VirtualParameter<bool>(name, name, data);
            this.device.InternalParameters.Add(parameter);
            return parameter;
        }
    }
}
