// Stand-in for the evaluation host SDK (AnalogDevices.Csa): a chip's memory map (register maps, registers,
// bitfields) and its register controller contract. Not the real SDK; written from what the plug-ins call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.Evaluation.Tables;

namespace AnalogDevices.Csa.Evaluation.MemoryMap
{
    public interface IBitElement
    {
        string Name { get; }

        BigInteger Data { get; }
    }

    public interface IRegister : IBitElement
    {
        int Address { get; }
    }

    public interface IRegisterMap
    {
        string Name { get; }

        IEnumerable<IRegister> Registers { get; }
    }

    public interface IRegisterController
    {
        DeviceBase Parent { get; set; }

        void WriteRegisters(params IRegister[] registers);

        BigInteger[] ReadRegisters(params IRegister[] registers);
    }

    /// <summary>
    /// The register maps of a chip, its bitfield parameters and the controller that carries them to the chip.
    /// </summary>
    public class DeviceMemoryMap
    {
        private readonly DeviceBase owner;

        public DeviceMemoryMap(DeviceBase owner)
        {
            this.owner = owner;
        }

        public List<RegisterMap> RegisterMaps { get; } = new List<RegisterMap>();

        public IEnumerable<Register> Registers => this.RegisterMaps.SelectMany(m => m.Registers).Cast<Register>();

        public ParameterTable Parameters { get; } = new ParameterTable();

        public IRegisterController RegisterController { get; private set; }

        public void InitializeRegisterController(IRegisterController controller)
        {
            controller.Parent = this.owner;
            this.RegisterController = controller;
        }

        public Register FindRegister(int address) =>
            this.Registers.FirstOrDefault(r => r.Address == address) ?? throw new KeyNotFoundException($"No register at 0x{address:X2}");
    }
}

namespace AnalogDevices.Csa.Evaluation.MemoryMap.Standard
{
    public class RegisterMap : IRegisterMap
    {
        public RegisterMap(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        public List<IRegister> Registers { get; } = new List<IRegister>();

        IEnumerable<IRegister> IRegisterMap.Registers => this.Registers;
    }

    public class Register : IRegister
    {
        private BigInteger data;

        public Register(string name, int address, int width, BigInteger data)
        {
            this.Name = name;
            this.Address = address;
            this.Width = width;
            this.data = data;
        }

        public string Name { get; }

        public int Address { get; }

        public int Width { get; }

        public bool IsDirty { get; internal set; }

        public List<IDeviceParameter> BitFields { get; } = new List<IDeviceParameter>();

        /// <summary>
        /// Gets or sets the register value; its bitfields read through to it.
        /// </summary>
        public BigInteger Data
        {
            get => this.data;
            set
            {
                this.data = this.Width > 0 ? value & ((BigInteger.One << this.Width) - 1) : value;
                foreach (var bitField in this.BitFields.OfType<IBitFieldState>())
                {
                    bitField.RaiseChanged();
                }
            }
        }

        internal void SetBits(int offset, int width, BigInteger value)
        {
            var mask = ((BigInteger.One << width) - 1) << offset;
            this.data = (this.data & ~mask) | ((value << offset) & mask);
            this.IsDirty = true;
        }

        /// <summary>
        /// Marks the register and its bitfields as in step with the chip.
        /// </summary>
        public void Clean()
        {
            this.IsDirty = false;
            foreach (var bitField in this.BitFields.OfType<IBitFieldState>())
            {
                bitField.Clean();
            }
        }
    }

    internal interface IBitFieldState
    {
        void Clean();

        void RaiseChanged();
    }

    /// <summary>
    /// A bitfield parameter: setting it updates its register and marks both dirty.
    /// </summary>
    public class BitField<T> : DeviceParameterBase<T>, IBitFieldState
    {
        private readonly Register register;
        private readonly int offset;
        private readonly int width;
        private bool isDirty;

        public BitField(string name, Register register, int offset, int width)
            : base(name, name, default(T), null)
        {
            this.register = register;
            this.offset = offset;
            this.width = width;
        }

        public override bool IsDirty => this.isDirty;

        protected override T GetData() =>
            DataConversion.To<T>((this.register.Data >> this.offset) & ((BigInteger.One << this.width) - 1));

        protected override void SetData(T value)
        {
            this.register.SetBits(this.offset, this.width, DataConversion.ToBigInteger(value));
            this.isDirty = true;
        }

        void IBitFieldState.Clean() => this.isDirty = false;

        void IBitFieldState.RaiseChanged() => this.OnDataChanged();
    }
}
