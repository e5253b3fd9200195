// Stand-in for the evaluation host SDK (AnalogDevices.Csa): the diagram blocks, ports and properties the
// block gallery derives from, and the navigation transaction it starts. Not the real SDK; no WPF types here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using AnalogDevices.Csa.Evaluation.Enumerations;
using AnalogDevices.Csa.Transactions;
using AnalogDevices.Csa.Validation;

namespace AnalogDevices.Csa.Evaluation.Enumerations
{
    public enum DrilldownActionEnum
    {
        DoNothing,
        SubDevice
    }

    public enum FontWeightsEnum
    {
        Normal,
        Bold
    }
}

namespace AnalogDevices.Csa.Evaluation.Devices.Interfaces
{
    public interface IRuntimeClickable
    {
        void RuntimeClicked(bool isDoubleClick);
    }

    public interface IDrilldownProvider
    {
        DrilldownSpecification Drilldown { get; }
    }

    /// <summary>
    /// A block that brings its own template selector.
    /// </summary>
    public interface ICustomTemplateBlock
    {
    }
}

namespace AnalogDevices.Csa.Evaluation.Devices
{
    public enum BlockPortDirection
    {
        Input,
        Output
    }

    public record struct BlockLocation(double X, double Y);

    public class DrilldownSpecification
    {
        public DrilldownSpecification(Block owner)
        {
            this.Owner = owner;
        }

        public Block Owner { get; }

        public DrilldownActionEnum DrilldownAction { get; set; }

        public string SubDeviceName { get; set; }
    }

    public class BlockProperty<T>
    {
        public BlockProperty(string name, T data)
        {
            this.Name = name;
            this.Data = data;
        }

        public string Name { get; }

        public T Data { get; set; }
    }

    public class BlockPort
    {
        public BlockPort(string name, BlockPortDirection direction, double x, double y)
        {
            this.Name = name;
            this.Direction = direction;
            this.Location = new BlockLocation(x, y);
        }

        public string Name { get; }

        public BlockPortDirection Direction { get; }

        public BlockLocation Location { get; }

        public List<string> DataKinds { get; } = new List<string>();

        public BlockPort AddAnalogData() => this.AddData("Analog");

        public BlockPort AddDigitalData() => this.AddData("Digital");

        public BlockPort AddClockData() => this.AddData("Clock");

        private BlockPort AddData(string kind)
        {
            this.DataKinds.Add(kind);
            return this;
        }
    }

    /// <summary>
    /// A diagram block: its ports, properties, editor type and (de)serialised information.
    /// </summary>
    public abstract class Block : INotifyPropertyChanged
    {
        private readonly List<BlockPort> ports = new List<BlockPort>();

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string BlockCategory => "Other Blocks";

        public virtual string Description => string.Empty;

        public virtual double DefaultHeight => 50;

        public virtual double DefaultWidth => 50;

        public virtual Type PropertiesEditorType => null;

        public string CustomEditorId { get; set; }

        public bool IsEnabled { get; set; } = true;

        public bool AllowRuntimeEditing { get; set; } = true;

        public ValidationErrors Validation { get; } = new ValidationErrors();

        public IReadOnlyList<BlockPort> Ports => this.ports;

        protected BlockProperty<T> AddProperty<T>(string name, T data) => new BlockProperty<T>(name, data);

        protected BlockPort AddPort(string name, BlockPortDirection direction, double x, double y)
        {
            var port = new BlockPort(name, direction, x, y);
            this.ports.Add(port);
            return port;
        }

        protected void RemovePort(BlockPort port) => this.ports.Remove(port);

        protected void SetPropertyValue<T>(ref T field, T value, string propertyName)
        {
            field = value;
            this.OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void SerializeBlockInformation(XElement info)
        {
        }

        protected virtual void DeserializeBlockInformation(XElement info)
        {
        }

        protected virtual void DoCalculateOutputs()
        {
        }
    }
}

namespace AnalogDevices.Csa.UI.Transactions
{
    /// <summary>
    /// Asks the host to show the device at a path relative to the current one; the stand-in host only records it.
    /// </summary>
    public class NavigateToRelativePathTransaction : Transaction
    {
        public string Path { get; set; }

        public static string LastPath { get; private set; }

        protected override void DoInvoke() => LastPath = this.Path;
    }
}
