// Stand-in for the evaluation host SDK (AnalogDevices.Csa): device parameters, their validators and the
// bindings between them. Not the real SDK; written from what the plug-ins call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using AnalogDevices.Csa.Evaluation.Data;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Parameters.Converters;
using AnalogDevices.Csa.UI;
using AnalogDevices.Csa.Validation;

namespace AnalogDevices.Csa.Evaluation.Devices.Parameters
{
    public class DeviceDataChangedEventArgs : EventArgs
    {
    }

    public interface IDeviceParameter
    {
        string Name { get; }

        string UniqueId { get; }

        object Data { get; set; }

        bool IsDirty { get; }

        event EventHandler<DeviceDataChangedEventArgs> DataChanged;
    }

    /// <summary>
    /// A typed parameter: a validator rejects a bad value when Data is set, and every set raises DataChanged.
    /// </summary>
    public abstract class DeviceParameterBase<T> : IDeviceParameter
    {
        private T data;

        protected DeviceParameterBase(string name, string uniqueId, T data, IValidator<T> validator)
        {
            this.Name = name;
            this.UniqueId = uniqueId;
            this.data = data;
            this.Validator = validator;
        }

        public event EventHandler<DeviceDataChangedEventArgs> DataChanged;

        public string Name { get; }

        public string UniqueId { get; }

        public IValidator<T> Validator { get; }

        public virtual bool IsDirty => false;

        public T Data
        {
            get => this.GetData();
            set
            {
                if (this.Validator != null && !this.Validator.IsValid(value))
                {
                    throw new ArgumentException($"{this.Name} refuses {value}: it must be {this.Validator}");
                }

                this.SetData(value);
                this.OnDataChanged();
            }
        }

        object IDeviceParameter.Data
        {
            get => this.Data;
            set => this.Data = DataConversion.To<T>(value);
        }

        protected virtual T GetData() => this.data;

        protected virtual void SetData(T value) => this.data = value;

        protected internal void OnDataChanged() => this.DataChanged?.Invoke(this, new DeviceDataChangedEventArgs());

        public override string ToString() => $"{this.Name} = {this.Data}";
    }

    public class VirtualParameter<T> : DeviceParameterBase<T>
    {
        public VirtualParameter(string name, string uniqueId, T data, IValidator<T> validator = null, Widgets widget = Widgets.Default)
            : base(name, uniqueId, data, validator)
        {
            this.Widget = widget;
        }

        public Widgets Widget { get; }
    }

    /// <summary>
    /// Converts parameter values between the types the plug-ins cast to.
    /// </summary>
    internal static class DataConversion
    {
        public static T To<T>(object value)
        {
            if (value is T typed)
            {
                return typed;
            }

            if (typeof(T) == typeof(BigInteger))
            {
                return (T)(object)ToBigInteger(value);
            }

            if (value is BigInteger big)
            {
                value = typeof(T) == typeof(decimal) ? (decimal)big : (object)(long)big;
            }

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public static BigInteger ToBigInteger(object value)
        {
            return value is BigInteger big ? big : new BigInteger(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
    }
}

namespace AnalogDevices.Csa.Evaluation.Data
{
    /// <summary>
    /// What a converter action reads from and writes to: the parameters of its binding, by unique id.
    /// </summary>
    public interface IParameterData
    {
        T GetData<T>(string uniqueId);

        void SetData(string uniqueId, object data);
    }
}

namespace AnalogDevices.Csa.Evaluation.Devices.Parameters.Converters
{
    public class ActionConverter
    {
        public ActionConverter(Action<IParameterData, IParameterData> sourceChanged, Action<IParameterData, IParameterData> targetChanged = null)
        {
            this.SourceChanged = sourceChanged;
            this.TargetChanged = targetChanged;
        }

        public Action<IParameterData, IParameterData> SourceChanged { get; }

        public Action<IParameterData, IParameterData> TargetChanged { get; }
    }
}

namespace AnalogDevices.Csa.Evaluation.Tables
{
    /// <summary>
    /// A device's parameters, found by name.
    /// </summary>
    public class ParameterTable : IEnumerable<IDeviceParameter>
    {
        private readonly List<IDeviceParameter> parameters = new List<IDeviceParameter>();

        public IDeviceParameter this[string name] =>
            this.parameters.FirstOrDefault(p => p.Name == name) ?? throw new KeyNotFoundException($"No parameter named {name}");

        public void Add(IDeviceParameter parameter) => this.parameters.Add(parameter);

        public IEnumerator<IDeviceParameter> GetEnumerator() => this.parameters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}

namespace AnalogDevices.Csa.Objects
{
    /// <summary>
    /// Bindings between parameters: a change of the source runs the converter's first action, a change of the
    /// target its second; a binding does not run again from inside its own action.
    /// </summary>
    public class BindingCollection
    {
        private readonly List<Binding> bindings = new List<Binding>();

        public void CreateBinding(IDeviceParameter target, IDeviceParameter source, ActionConverter converter)
        {
            var binding = new Binding(target, source, converter);
            source.DataChanged += (s, e) => binding.Run(converter.SourceChanged);
            target.DataChanged += (s, e) => binding.Run(converter.TargetChanged);
            this.bindings.Add(binding);
        }

        public void RefreshBindings()
        {
            foreach (var binding in this.bindings.ToList())
            {
                binding.Run(binding.Converter.SourceChanged);
            }
        }

        private sealed class Binding : IParameterData
        {
            private readonly IDeviceParameter target;
            private readonly IDeviceParameter source;
            private bool running;

            public Binding(IDeviceParameter target, IDeviceParameter source, ActionConverter converter)
            {
                this.target = target;
                this.source = source;
                this.Converter = converter;
            }

            public ActionConverter Converter { get; }

            public void Run(Action<IParameterData, IParameterData> action)
            {
                if (action == null || this.running)
                {
                    return;
                }

                this.running = true;
                try
                {
                    action(this, this);
                }
                finally
                {
                    this.running = false;
                }
            }

            public T GetData<T>(string uniqueId) => DataConversion.To<T>(this.Find(uniqueId).Data);

            public void SetData(string uniqueId, object data) => this.Find(uniqueId).Data = data;

            private IDeviceParameter Find(string uniqueId) =>
                this.target.UniqueId == uniqueId ? this.target
                : this.source.UniqueId == uniqueId ? this.source
                : throw new KeyNotFoundException($"{uniqueId} is not part of this binding");
        }
    }
}
