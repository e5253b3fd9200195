// Stand-in for the evaluation host SDK (AnalogDevices.Csa): transactions, sequences and the register
// transactions and standard sequence contexts the plug-ins run. Not the real SDK; written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Boards;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.EvaluationControlSystem;
using AnalogDevices.Csa.Transactions;
using AnalogDevices.Csa.UI.Controls;

namespace AnalogDevices.Csa.Transactions
{
    /// <summary>
    /// A unit of work run by the <see cref="TransactionManager"/>; an exception it raises is kept on it.
    /// </summary>
    public abstract class Transaction
    {
        public string Name { get; set; }

        public DeviceBase Context { get; set; }

        public Exception Exception { get; private set; }

        public bool HasException => this.Exception != null;

        public ICommand Command => new Command(o => true, o => TransactionManager.ExecuteTransaction(this));

        public void TryThrow()
        {
            if (this.Exception != null)
            {
                ExceptionDispatchInfo.Capture(this.Exception).Throw();
            }
        }

        internal void Invoke()
        {
            this.Exception = null;
            try
            {
                this.DoInvoke();
            }
            catch (Exception ex)
            {
                this.Exception = ex;
            }
        }

        protected abstract void DoInvoke();
    }

    public static class TransactionManager
    {
        public static TransactionBroker TransactionBroker { get; } = new TransactionBroker();

        public static void ExecuteTransaction(Transaction transaction) => transaction.Invoke();
    }
}

namespace AnalogDevices.Csa.EvaluationControlSystem
{
    public class TransactionBroker
    {
        public T Create<T>() where T : new() => new T();
    }
}

namespace AnalogDevices.Csa.Evaluation.Control
{
    using AnalogDevices.Csa.Transactions;

    /// <summary>
    /// Names the context a plug-in's sequence is bound to from Plugin.xml.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContextNameAttribute : Attribute
    {
        public ContextNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }

    public abstract class RegisterTransaction : Transaction
    {
        protected StandardMemoryChip Chip => (StandardMemoryChip)this.Context;

        protected Register FindBitfieldRegister(string name)
        {
            var field = this.Chip.MemoryMap.Parameters[name];
            return this.Chip.MemoryMap.Registers.First(r => r.BitFields.Contains(field));
        }
    }

    public class WriteRegisterTransaction : RegisterTransaction
    {
        public int Address { get; set; }

        public BigInteger Data { get; set; }

        protected override void DoInvoke()
        {
            var register = this.Chip.MemoryMap.FindRegister(this.Address);
            register.Data = this.Data;
            this.Chip.WriteRegister(register);
        }
    }

    public class ReadRegisterTransaction : RegisterTransaction
    {
        public int Address { get; set; }

        public BigInteger Result { get; private set; }

        protected override void DoInvoke() => this.Result = this.Chip.ReadRegisters(this.Chip.MemoryMap.FindRegister(this.Address))[0];
    }

    public class WriteBitfieldTransaction : RegisterTransaction
    {
        public string BitfieldName { get; set; }

        public BigInteger Data { get; set; }

        protected override void DoInvoke()
        {
            this.Chip.MemoryMap.Parameters[this.BitfieldName].Data = this.Data;
            this.Chip.WriteRegister(this.FindBitfieldRegister(this.BitfieldName));
        }
    }

    public class ReadBitfieldTransaction : RegisterTransaction
    {
        public string BitfieldName { get; set; }

        public BigInteger Result { get; private set; }

        protected override void DoInvoke()
        {
            this.Chip.ReadRegisters(this.FindBitfieldRegister(this.BitfieldName));
            this.Result = DataConversion.ToBigInteger(this.Chip.MemoryMap.Parameters[this.BitfieldName].Data);
        }
    }

    /// <summary>
    /// Writes a register through the controller, bypassing the memory map.
    /// </summary>
    public class RawWriteRegisterTransaction : RegisterTransaction
    {
        public int Address { get; set; }

        public BigInteger Data { get; set; }

        protected override void DoInvoke() =>
            this.Chip.MemoryMap.RegisterController.WriteRegisters(new Register("Raw", this.Address, 0, this.Data));
    }

    /// <summary>
    /// Reads a register through the controller, bypassing the memory map.
    /// </summary>
    public class RawReadRegisterTransaction : RegisterTransaction
    {
        public int Address { get; set; }

        public BigInteger Result { get; private set; }

        protected override void DoInvoke() =>
            this.Result = this.Chip.MemoryMap.RegisterController.ReadRegisters(new Register("Raw", this.Address, 0, 0))[0];
    }

    public class ReadRegisterMapTransaction : RegisterTransaction
    {
        protected override void DoInvoke() => this.Chip.ReadAllRegisters();
    }
}

namespace AnalogDevices.Csa.Evaluation.Devices.Sequences
{
    using AnalogDevices.Csa.Transactions;

    public readonly struct DeviceSequenceId : IEquatable<DeviceSequenceId>
    {
        public static readonly DeviceSequenceId UpdateAllInputRegisters = new DeviceSequenceId(1);
        public static readonly DeviceSequenceId ApplySettingsSequence = new DeviceSequenceId(2);
        public static readonly DeviceSequenceId InitializeHardware = new DeviceSequenceId(3);

        public DeviceSequenceId(uint id)
        {
            this.Id = id;
        }

        public uint Id { get; }

        public static implicit operator DeviceSequenceId(int id) => new DeviceSequenceId((uint)id);

        public static bool operator ==(DeviceSequenceId left, DeviceSequenceId right) => left.Id == right.Id;

        public static bool operator !=(DeviceSequenceId left, DeviceSequenceId right) => left.Id != right.Id;

        public bool Equals(DeviceSequenceId other) => this.Id == other.Id;

        public override bool Equals(object obj) => obj is DeviceSequenceId other && this.Equals(other);

        public override int GetHashCode() => (int)this.Id;
    }

    /// <summary>
    /// A sequence a plug-in lists in Plugin.xml; the other attributes of its element are its settings.
    /// </summary>
    public class DeviceSequenceTransaction : Transaction
    {
        public DeviceSequenceId SequenceId { get; set; }

        public IDictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        protected override void DoInvoke()
        {
        }
    }
}

namespace AnalogDevices.Csa.Evaluation.Devices.Transactions
{
    using AnalogDevices.Csa.Evaluation.Devices.Sequences;

    public class SequenceCollection : IEnumerable<DeviceSequenceTransaction>
    {
        private readonly List<DeviceSequenceTransaction> sequences = new List<DeviceSequenceTransaction>();

        public void Add(DeviceSequenceTransaction sequence) => this.sequences.Add(sequence);

        public bool TryGetSequence(DeviceSequenceId id, out DeviceSequenceTransaction sequence)
        {
            sequence = this.sequences.FirstOrDefault(s => s.SequenceId.Id != 0 && s.SequenceId == id);
            return sequence != null;
        }

        public bool TryGetSequence(string name, out DeviceSequenceTransaction sequence)
        {
            sequence = this.sequences.FirstOrDefault(s => s.Name == name);
            return sequence != null;
        }

        public IEnumerator<DeviceSequenceTransaction> GetEnumerator() => this.sequences.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}

namespace AnalogDevices.Csa.Evaluation.Devices.Sequences.Standard
{
    /// <summary>
    /// Writes every dirty register, then marks it clean.
    /// </summary>
    [ContextName("ApplySettings")]
    public class ApplySettings : DeviceSequenceTransaction
    {
        protected override void DoInvoke() => ((StandardMemoryChip)this.Context).WriteDirtyRegisters();
    }

    /// <summary>
    /// Reads every register through the controller.
    /// </summary>
    [ContextName("ReadAll")]
    public class ReadAll : DeviceSequenceTransaction
    {
        protected override void DoInvoke() => ((StandardMemoryChip)this.Context).ReadAllRegisters();
    }

    /// <summary>
    /// Writes the register named by the Register setting.
    /// </summary>
    [ContextName("WriteRegister")]
    public class WriteRegister : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            var chip = (StandardMemoryChip)this.Context;
            chip.WriteRegister(chip.MemoryMap.Registers.First(r => r.Name == this.Settings["Register"]));
        }
    }

    /// <summary>
    /// Runs on each chip of the board the sequence named by the Sequence setting.
    /// </summary>
    [ContextName("InitializeChips")]
    public class InitializeChips : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            foreach (var chip in ((BoardBase)this.Context).Chips)
            {
                if (chip.Sequences.TryGetSequence(this.Settings["Sequence"], out var sequence))
                {
                    TransactionManager.ExecuteTransaction(sequence);
                    sequence.TryThrow();
                }
            }
        }
    }
}
