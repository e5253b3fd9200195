// Stand-in for the evaluation host program: loads a board plug-in by board name, creates its chips from
// their Plugin.xml (name, memory map, sequences, wizards), then initialises them the way the host does.
// It hands the boards the stand-in controller board, SdpController.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Xml.Linq;
using AnalogDevices.Csa.Evaluation.Boards;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Device.Interfaces;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.Hardware;

namespace AnalogDevices.Csa.Evaluation
{
    public class EvaluationHost : IChipFactory
    {
        private static readonly Dictionary<string, Type> BitFieldTypes = new Dictionary<string, Type>
        {
            ["BigInteger"] = typeof(BigInteger),
            ["Boolean"] = typeof(bool),
            ["Int32"] = typeof(int),
            ["Byte"] = typeof(byte)
        };

        private readonly string pluginRoot;

        public EvaluationHost()
        {
            this.pluginRoot = Path.Combine(AppContext.BaseDirectory, "plugins");
        }

        public SdpController Controller { get; } = new SdpController();

        IEvalConnector IChipFactory.Controller => this.Controller;

        /// <summary>
        /// Loads the board plug-in that lists <paramref name="boardName"/>, with its chips.
        /// </summary>
        public BoardBase LoadBoard(string boardName)
        {
            foreach (var file in Directory.GetFiles(this.pluginRoot, "Plugin.xml", SearchOption.AllDirectories))
            {
                var root = XDocument.Load(file).Root;
                var entry = root.Elements("Board").FirstOrDefault(b => string.Equals((string)b.Attribute("Name"), boardName, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                {
                    continue;
                }

                var board = (BoardBase)Activator.CreateInstance(Type.GetType((string)root.Attribute("Type"), true), this);
                board.Name = (string)entry.Attribute("Name");
                board.Info.Name = board.Name;
                this.LoadContent(board, root);
                foreach (var chipPlugin in ((string)entry.Attribute("Chips")).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    board.AddChip(this.LoadChip(chipPlugin));
                }

                foreach (var chip in board.Chips)
                {
                    chip.InitializeParameters();
                }

                board.InitializeParameters();
                board.ApplyChipOverrides();
                return board;
            }

            throw new ArgumentException($"No board plug-in serves {boardName}");
        }

        private static int ParseNumber(string text) =>
            text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? int.Parse(text.Substring(2), NumberStyles.HexNumber) : int.Parse(text);

        private static Type FindContext(Assembly assembly, string contextName) =>
            assembly.GetTypes().FirstOrDefault(t => typeof(DeviceSequenceTransaction).IsAssignableFrom(t) && t.GetCustomAttribute<ContextNameAttribute>()?.Name == contextName);

        private ChipBase LoadChip(string pluginName)
        {
            var root = XDocument.Load(Path.Combine(this.pluginRoot, pluginName, "Plugin.xml")).Root;
            var chip = (ChipBase)Activator.CreateInstance(Type.GetType((string)root.Attribute("Type"), true));
            chip.Name = (string)root.Attribute("Name");
            if (chip is StandardMemoryChip memoryChip)
            {
                foreach (var mapElement in root.Elements("RegisterMap"))
                {
                    var map = new RegisterMap((string)mapElement.Attribute("Name"));
                    foreach (var registerElement in mapElement.Elements("Register"))
                    {
                        var register = new Register(
                            (string)registerElement.Attribute("Name"),
                            ParseNumber((string)registerElement.Attribute("Address")),
                            ParseNumber((string)registerElement.Attribute("Width") ?? "16"),
                            ParseNumber((string)registerElement.Attribute("Default") ?? "0"));
                        foreach (var fieldElement in registerElement.Elements("BitField"))
                        {
                            var field = (IDeviceParameter)Activator.CreateInstance(
                                typeof(BitField<>).MakeGenericType(BitFieldTypes[(string)fieldElement.Attribute("Type")]),
                                (string)fieldElement.Attribute("Name"),
                                register,
                                ParseNumber((string)fieldElement.Attribute("Offset")),
                                ParseNumber((string)fieldElement.Attribute("Width")));
                            register.BitFields.Add(field);
                            memoryChip.MemoryMap.Parameters.Add(field);
                        }

                        map.Registers.Add(register);
                    }

                    memoryChip.MemoryMap.RegisterMaps.Add(map);
                }
            }

            this.LoadContent(chip, root);
            return chip;
        }

        /// <summary>
        /// Loads the sequences and wizards a plug-in lists; a sequence's context is looked up in the
        /// plug-in's own assembly first, then among the standard ones.
        /// </summary>
        private void LoadContent(DeviceBase device, XElement root)
        {
            var pluginAssembly = device.GetType().Assembly;
            foreach (var element in root.Elements("Sequence"))
            {
                var contextName = (string)element.Attribute("Context");
                var contextType = FindContext(pluginAssembly, contextName) ?? FindContext(typeof(EvaluationHost).Assembly, contextName)
                    ?? throw new InvalidOperationException($"No sequence context named {contextName}");
                var sequence = (DeviceSequenceTransaction)Activator.CreateInstance(contextType);
                sequence.Name = (string)element.Attribute("Name");
                sequence.Context = device;
                foreach (var attribute in element.Attributes())
                {
                    if (attribute.Name == "Id")
                    {
                        sequence.SequenceId = new DeviceSequenceId(uint.Parse(attribute.Value));
                    }
                    else
                    {
                        sequence.Settings[attribute.Name.LocalName] = attribute.Value;
                    }
                }

                device.Sequences.Add(sequence);
            }

            foreach (var element in root.Elements("Wizard"))
            {
                var wizard = new Wizard.Wizard((string)element.Attribute("Id"), device, Type.GetType((string)element.Attribute("Controller"), true));
                wizard.Steps.AddRange(element.Elements("Step").Select(s => s.Elements("Parameter").Select(p => (string)p.Attribute("Name")).ToList()));
                device.Wizards.Add(wizard);
            }
        }
    }
}
