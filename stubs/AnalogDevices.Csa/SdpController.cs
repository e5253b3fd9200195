// Stand-in for the controller board (SDP) that carries SPI, I2C and GPIO to the chips. It is a wire, not a
// device: every transfer is written as one line to Log, and reads answer with bytes queued beforehand by
// Respond (zeros when none are queued). Attach and Detach raise the hardware state change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using AnalogDevices.Csa.Evaluation.Device.Interfaces;
using AnalogDevices.Csa.Hardware.Enumerations;
using AnalogDevices.Csa.Hardware.Interfaces;
using AnalogDevices.Csa.Hardware.Protocol;

namespace AnalogDevices.Csa.Hardware
{
    public class SdpController : IEvalConnector, IHardwareStateControl
    {
        private readonly Queue<byte[]> responses = new Queue<byte[]>();

        public event EventHandler StateChanged;

        public List<string> Log { get; } = new List<string>();

        /// <summary>
        /// Gets the GPIO ports of the controller, one a connector.
        /// </summary>
        public List<ControllerPort> GpioPorts { get; } = new List<ControllerPort>
        {
            new ControllerPort(0, "sdp-con-a"),
            new ControllerPort(1, "shield")
        };

        public ControllerAttachmentState AttachmentState { get; private set; }

        public ControllerAttachmentCategory AttachmentCategory { get; private set; }

        public HardwareState CurrentState { get; private set; }

        public void Respond(params byte[] bytes) => this.responses.Enqueue(bytes);

        public void Attach()
        {
            this.AttachmentState = ControllerAttachmentState.IsControllerAttached;
            this.AttachmentCategory = ControllerAttachmentCategory.IsStandardActiveController;
            this.CurrentState = HardwareState.IsOutputValidMeasured;
            this.Log.Add("controller attached");
            this.StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Detach()
        {
            this.AttachmentState = ControllerAttachmentState.IsControllerInactive;
            this.AttachmentCategory = ControllerAttachmentCategory.None;
            this.CurrentState = HardwareState.Unknown;
            this.Log.Add("controller detached");
            this.StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public ControllerPort FindPort(string connectorPattern)
        {
            var pattern = "^" + Regex.Escape(connectorPattern).Replace("\\*", ".*") + "$";
            return this.GpioPorts.First(p => Regex.IsMatch(p.Connector, pattern));
        }

        public ProtocolHandler CreateHandler(StandardHandlerId handlerId)
        {
            switch (handlerId)
            {
                case StandardHandlerId.SpiWriteRead:
                    return new SpiHandler(this);
                case StandardHandlerId.I2CWriteRead:
                    return new I2CHandler(this);
                case StandardHandlerId.GpioPortDirection:
                    return new GpioDirectionHandler(this);
                default:
                    return new GpioWriteHandler(this);
            }
        }

        /// <summary>
        /// The next queued response, cut or padded with zeros to the bytes the transfer clocks in.
        /// </summary>
        private byte[] TakeResponse(int count)
        {
            var bytes = new byte[count];
            if (this.responses.Count > 0)
            {
                var response = this.responses.Dequeue();
                Array.Copy(response, bytes, Math.Min(count, response.Length));
            }

            return bytes;
        }

        private static string Hex(IEnumerable<byte> bytes) => string.Join(" ", bytes.Select(b => b.ToString("X2")));

        public class ControllerPort
        {
            public ControllerPort(int index, string connector)
            {
                this.Index = index;
                this.Connector = connector;
            }

            public int Index { get; }

            public string Connector { get; }

            public int? SentDirection { get; internal set; }

            public int? SentData { get; internal set; }
        }

        private sealed class SpiHandler : ProtocolHandler, ISpiWriteReadHandler
        {
            private readonly SdpController controller;

            public SpiHandler(SdpController controller)
            {
                this.controller = controller;
            }

            public bool HalfDuplex { get; set; }

            public int BitsPerReadWord { get; set; }

            public byte[] WriteBytes { get; set; }

            public int WriteWordCount { get; set; }

            protected override void DoInvoke()
            {
                var bits = this.BitsPerReadWord > 0 ? this.BitsPerReadWord : this.WriteBytes.Length * 8;
                var word = new BigInteger(this.WriteBytes, isUnsigned: true) & ((BigInteger.One << bits) - 1);
                this.controller.Log.Add("SPI write 0x" + ((long)word).ToString("X" + ((bits + 3) / 4)));
            }

            /// <summary>
            /// The word clocked in while the last one was written: the next queued response.
            /// </summary>
            protected override byte[] GetResult()
            {
                var bytes = this.controller.TakeResponse((this.BitsPerReadWord + 7) / 8);
                this.controller.Log.Add("SPI read " + Hex(bytes));
                return bytes;
            }
        }

        private sealed class I2CHandler : ProtocolHandler, II2CWriteReadHandler
        {
            private readonly SdpController controller;
            private byte[] result;

            public I2CHandler(SdpController controller)
            {
                this.controller = controller;
            }

            public byte[] WriteBytes { get; set; }

            public int WriteCount { get; set; }

            public int ReadCount { get; set; }

            public bool RepeatStart { get; set; }

            protected override void DoInvoke()
            {
                if (this.WriteCount > 0)
                {
                    this.controller.Log.Add("I2C write " + Hex(this.WriteBytes.Take(this.WriteCount)));
                }

                if (this.ReadCount > 0)
                {
                    this.result = this.controller.TakeResponse(this.ReadCount);
                    this.controller.Log.Add((this.RepeatStart ? "I2C read (repeated start) " : "I2C read ") + Hex(this.result));
                }
            }

            protected override byte[] GetResult() => this.result;
        }

        private sealed class GpioDirectionHandler : ProtocolHandler, IGpioDirectionHandler
        {
            private readonly SdpController controller;

            public GpioDirectionHandler(SdpController controller)
            {
                this.controller = controller;
            }

            public bool AsOutput { get; set; }

            public int Port { get; set; }

            public int PortMask { get; set; }

            protected override void DoInvoke()
            {
                var port = this.controller.GpioPorts[this.Port];
                port.SentDirection = this.PortMask;
                this.controller.Log.Add($"GPIO {port.Connector} direction 0x{this.PortMask:X2} {(this.AsOutput ? "output" : "input")}");
            }
        }

        private sealed class GpioWriteHandler : ProtocolHandler, IGpioWriteHandler
        {
            private readonly SdpController controller;

            public GpioWriteHandler(SdpController controller)
            {
                this.controller = controller;
            }

            public int Data { get; set; }

            public int Port { get; set; }

            public int PortMask { get; set; }

            protected override void DoInvoke()
            {
                var port = this.controller.GpioPorts[this.Port];
                port.SentData = this.Data;
                this.controller.Log.Add($"GPIO {port.Connector} write 0x{this.Data:X2} mask 0x{this.PortMask:X2}");
            }
        }
    }
}
