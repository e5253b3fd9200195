/*
 * Defines a diagram block whose input and output ports can be added and removed at run time
 * through three always-executable commands. Its caption text, markup flag, font size, weight and
 * alignment are exposed for binding. InputPorts and OutputPorts are filtered snapshots of the base
 * Ports, so each port change raises their change notifications explicitly. Serialization writes
 * the label attributes, the stored port counts and one Port element per port. Deserialization
 * restores the label, then either rebuilds each stored port or, when there is no Ports element,
 * lays out evenly spaced ports from the two counts.
 */
#pragma warning disable 1591

namespace Support.BlockGallery.Blocks.BaseBlocks
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Effects;

    using System.Xml.Linq;

    using AnalogDevices.Csa;
    using AnalogDevices.Csa.Evaluation.Devices;
    using AnalogDevices.Csa.Evaluation.Devices.Interfaces;
    using AnalogDevices.Csa.Evaluation.Enumerations;
    using AnalogDevices.Csa.UI.Controls;
    using System.Windows.Controls;
    using Support.BlockGallery.TemplateSelectors;

    /// <preliminary/>
    public class UserDefinedBlock : ClickableBlockBase, ICustomTemplateBlock
    {
        private readonly ICommand addInputCommand;
        private readonly ICommand addOutputCommand;
        private readonly ICommand removePortCommand;
        /// <summary>
        /// Stored port counts, set only through their setters and deserialization. AddCustomPort
        /// and RemoveCustomPort leave them unchanged, so they need not match Ports.
        /// </summary>
        private int numInputPorts;
        private int numOutputPorts;

        private bool isMarkup;

        /// <summary>
        /// A block property kept separate from the label field; DeserializeLabelInfo seeds it from
        /// Label only while it is still null or empty.
        /// </summary>
        private BlockProperty<string> labelTextProperty;

        private string label = String.Empty;

        private DataTemplateSelector templateSelector = new DefaultTemplateSelector();

        private float labelFontSize = 12.0f;
        private FontWeightsEnum labelFontWeight = FontWeightsEnum.Normal;
        private TextAlignment labelTextAlignment = TextAlignment.Center;

        /// <summary>
        /// Wires the three commands to the port helpers and registers LabelTextProperty as a block
        /// property that starts empty. The remove command passes its parameter through "as
        /// BlockPort", so a parameter of any other type arrives as null.
        /// </summary>
        public UserDefinedBlock()
        {
            this.addInputCommand = new Command(
                o => true,
                o => this.AddCustomPort(BlockPortDirection.Input));
            this.addOutputCommand = new Command(
                o => true,
                o => this.AddCustomPort(BlockPortDirection.Output));
            this.removePortCommand = new Command(
                o => true,
                o => this.RemoveCustomPort(o as BlockPort));

            this.labelTextProperty = AddProperty("LabelTextProperty", string.Empty);
        }

        /// <summary>
        /// Returns a new black glow with zero offset when HasDrilldown, AllowRuntimeEditing and
        /// IsEnabled are all true, and null otherwise, so bound elements drop the effect.
        /// </summary>
        public DropShadowEffect ShadowEffect
        {
            get
            {
                if (this.HasDrilldown == true && this.AllowRuntimeEditing == true && this.IsEnabled == true)
                {
                    return new DropShadowEffect
                    {
                        BlurRadius = 12.0,
                        Color = System.Windows.Media.Colors.Black,
                        ShadowDepth = 0.0,
                        Opacity = 1.0
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// ShadowEffect has no backing field, so listeners re-read it only when a change notice is
        /// raised for it; this raises one whenever ClickBehaviour, AllowRuntimeEditing or IsEnabled
        /// changes.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.EqualsOrdinal("ClickBehaviour") ||
                propertyName.EqualsOrdinal("AllowRuntimeEditing") ||
                propertyName.EqualsOrdinal("IsEnabled"))
            {
                this.OnPropertyChanged("ShadowEffect");
            }
        }

        /// <summary>
        /// The x coordinate given to input ports laid out from NumInputPorts during
        /// deserialization; subclasses may override it, and likewise DefaultOutputPortPosition.
        /// </summary>
        public virtual double DefaultInputPortPosition
        {
            get { return 0.0; }
        }

        public virtual double DefaultOutputPortPosition
        {
            get { return 1.0; }
        }

        public DataTemplateSelector TemplateSelector
        {
            get { return this.templateSelector; }
            set
            {
                this.SetPropertyValue(ref this.templateSelector, value, "TemplateSelector");
            }
        }

        public int NumInputPorts
        {
            get
            {
                return numInputPorts;
            }
            set
            {
                this.SetPropertyValue(ref numInputPorts, value, "NumInputPorts");
            }
        }

        public int NumOutputPorts
        {
            get
            {
                return numOutputPorts;
            }
            set
            {
                this.SetPropertyValue(ref numOutputPorts, value, "NumOutputPorts");
            }
        }

        public ICommand AddInputCommand
        {
            get
            {
                return addInputCommand;
            }
        }

        public ICommand AddOutputCommand
        {
            get
            {
                return addOutputCommand;
            }
        }

        public ICommand RemovePortCommand
        {
            get
            {
                return removePortCommand;
            }
        }

        /// <summary>
        /// Builds a fresh read-only list on each read, so bindings see new ports only when a change
        /// for OutputPorts is raised.
        /// </summary>
        public ReadOnlyCollection<BlockPort> OutputPorts
        {
            get
            {
                return this.Ports.Where(p => p.Direction == BlockPortDirection.Output).ToList().AsReadOnly();
            }
        }

        public ReadOnlyCollection<BlockPort> InputPorts
        {
            get
            {
                return this.Ports.Where(p => p.Direction == BlockPortDirection.Input).ToList().AsReadOnly();
            }
        }

        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                this.SetPropertyValue(ref label, value, "Label");
            }
        }

        public BlockProperty<string> LabelTextProperty
        {
            get
            {
                return labelTextProperty;
            }
        }

        public bool IsMarkup
        {
            get
            {
                return isMarkup;
            }
            set
            {
                this.SetPropertyValue(ref isMarkup, value, "IsMarkup");
            }
        }

        public float LabelFontSize
        {
            get
            {
                return labelFontSize;
            }
            set
            {
                this.SetPropertyValue(ref labelFontSize, value, "LabelFontSize");
            }
        }

        public FontWeightsEnum LabelFontWeight
        {
            get
            {
                return labelFontWeight;
            }
            set
            {
                this.SetPropertyValue(ref labelFontWeight, value, "LabelFontWeight");
            }
        }

        /// <summary>
        /// Every defined value of the enum, as a source for choice lists.
        /// </summary>
        public IEnumerable<FontWeightsEnum> LabelFontWeights
        {
            get
            {
                return Enum.GetValues(typeof(FontWeightsEnum)).OfType<FontWeightsEnum>().AsEnumerable();
            }
        }

        public TextAlignment LabelTextAlignment
        {
            get
            {
                return labelTextAlignment;
            }
            set
            {
                this.SetPropertyValue(ref labelTextAlignment, value, "LabelTextAlignment");
            }
        }

        public IEnumerable<TextAlignment> LabelTextAlignments
        {
            get
            {
                return Enum.GetValues(typeof(TextAlignment)).OfType<TextAlignment>().AsEnumerable();
            }
        }

        protected override void DoCalculateOutputs()
        {
            base.DoCalculateOutputs();
        }

        /// <summary>
        /// With no minIndex, the base name is tried as it is, then with suffix 1, 2 and so on; with
        /// a minIndex, the first try is the base name plus that index. For example, with Input1 and
        /// Input2 present, basename Input and minIndex 1 yield Input3, while basename Gain with no
        /// port named Gain yields Gain unchanged.
        /// </summary>
        private string NewUniquePortName(string basename, int? minIndex = null)
        {
            int index = minIndex.HasValue ? minIndex.Value : 1;

            var pname = minIndex.HasValue ? basename + index.ToString() : basename;
            while (this.Ports.Any(p => p.Name.EqualsOrdinal(pname, true)))
            {
                pname = basename + index++.ToString();
            }

            return pname;

        }

        /// <summary>
        /// Used by the add commands: the name comes from the direction, such as Output1, and the
        /// port starts at 0.5, 0.5. The name is already free, so the second uniqueness pass in the
        /// overload keeps it.
        /// </summary>
        private void AddCustomPort(BlockPortDirection direction)
        {
            AddCustomPort(NewUniquePortName(direction.ToString(), 1), direction, 0.5, 0.5);
        }

        /// <summary>
        /// Adds a port carrying analog, digital and clock data, then raises the change for the list
        /// that matches its direction. The name is made unique first, so a name already in use gets
        /// a numeric suffix, as when deserialization meets two ports with the same name.
        /// </summary>
        protected void AddCustomPort(string name, BlockPortDirection direction, double x, double y)
        {
            this.AddPort(NewUniquePortName(name), direction, x, y)
                .AddAnalogData()
                .AddDigitalData()
                .AddClockData();

            if (direction == BlockPortDirection.Input)
            {
                this.OnPropertyChanged("InputPorts");
            }
            else
            {
                this.OnPropertyChanged("OutputPorts");
            }
        }

        /// <summary>
        /// Both lists are notified because the removed port's direction is not checked.
        /// </summary>
        private void RemoveCustomPort(BlockPort port)
        {
            this.RemovePort(port);

            this.OnPropertyChanged("InputPorts");
            this.OnPropertyChanged("OutputPorts");
        }

        /// <summary>
        /// Writes the base data first, then the label attributes and the two counts as attributes
        /// of info, then a Ports child with each port's name, direction and location;
        /// DeserializeBlockInformation reads the same names back.
        /// </summary>
        protected override void SerializeBlockInformation(XElement info)
        {
            base.SerializeBlockInformation(info);

            this.SerializeLabelInfo(info);

            info.AddAttribute("NumInputPorts", NumInputPorts.ToString());
            info.AddAttribute("NumOutputPorts", NumOutputPorts.ToString());

            var ports = new XElement("Ports");
            foreach (var port in this.Ports)
            {
                var portElem = new XElement("Port");
                portElem.SetAttributeValue("Name", port.Name);
                portElem.SetAttributeValue("Direction", port.Direction);
                portElem.SetAttributeValue("X", port.Location.X);
                portElem.SetAttributeValue("Y", port.Location.Y);
                ports.Add(portElem);
            }
            info.Add(ports);
        }

        protected override void DeserializeBlockInformation(XElement info)
        {
            base.DeserializeBlockInformation(info);

            this.DeserializeLabelInfo(info);

            // The counts are restored as stored even when a Ports element follows, and in that
            // case they play no part in creating ports.
            this.NumInputPorts = info.AttributeValue<int>("NumInputPorts", 0);
            this.NumOutputPorts = info.AttributeValue<int>("NumOutputPorts", 0);

            XElement ports = info.Element("Ports");
            if (ports != null)
            {
                // Ports with no Direction attribute, or with text that Enum.TryParse rejects, are
                // skipped. A missing Name goes to the uniqueness check as empty, and a missing X
                // or Y becomes 0.0.
                foreach (var portElem in ports.Elements("Port"))
                {
                    var dirAttrib = portElem.Attribute("Direction");
                    if (dirAttrib != null)
                    {
                        BlockPortDirection dir;
                        if (Enum.TryParse(dirAttrib.Value, out dir))
                        {
                            this.AddCustomPort(
                                portElem.AttributeValue<string>("Name", String.Empty),
                                dir,
                                portElem.AttributeValue<double>("X", 0.0),
                                portElem.AttributeValue<double>("Y", 0.0));
                        }
                    }
                }
            }
            else
            {
                // With no Ports element, ports are laid out from the counts: y is i divided by
                // count plus one, so 3 inputs sit at 0.25, 0.5 and 0.75. The loop variable is a
                // double, so this is not integer division. These ports carry only digital data and
                // raise no InputPorts or OutputPorts change.
                for (double i = 1; i <= NumInputPorts; i++)
                {
                    this.AddPort("Input" + i,
                                    BlockPortDirection.Input,
                                    DefaultInputPortPosition,
                                    (i / (NumInputPorts + 1)))
                        .AddDigitalData();
                }

                for (double i = 1; i <= NumOutputPorts; i++)
                {
                    this.AddPort("Output" + i,
                                    BlockPortDirection.Output,
                                    DefaultOutputPortPosition,
                                    (i / (NumOutputPorts + 1)))
                        .AddDigitalData();
                }
            }
        }

        /// <summary>
        /// Stores the label settings as attributes directly on info, not in a child element.
        /// </summary>
        public void SerializeLabelInfo(XElement info)
        {
            info.SetAttributeValue("Label", this.Label);
            info.SetAttributeValue("IsMarkup", this.IsMarkup);
            info.SetAttributeValue("LabelFontWeight", this.LabelFontWeight);
            info.SetAttributeValue("LabelTextAlignment", this.LabelTextAlignment);
            info.SetAttributeValue("LabelFontSize", this.LabelFontSize);
        }

        /// <summary>
        /// Each attribute falls back to the current value when it is absent, so a missing attribute
        /// leaves that setting unchanged.
        /// </summary>
        public void DeserializeLabelInfo(XElement info)
        {
            this.Label = info.AttributeValue<string>("Label", this.label);
            this.IsMarkup = info.AttributeValue<bool>("IsMarkup", this.isMarkup);
            this.LabelFontWeight = info.AttributeValue<FontWeightsEnum>("LabelFontWeight", this.LabelFontWeight);
            this.LabelTextAlignment = info.AttributeValue<TextAlignment>("LabelTextAlignment", this.LabelTextAlignment);
            this.LabelFontSize = info.AttributeValue<float>("LabelFontSize", this.LabelFontSize);

            // Copies Label into LabelTextProperty only when that is empty, so a non-empty value
            // already there is kept.
            if (string.IsNullOrEmpty(this.LabelTextProperty.Data))
            {
                this.LabelTextProperty.Data = this.Label;
            }
        }
    }
}
