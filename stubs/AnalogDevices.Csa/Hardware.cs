// Stand-in for the evaluation host SDK (AnalogDevices.Csa): protocol handlers, hardware states and the
// controller contract the plug-ins reach the hardware through. Not the real SDK; written from its callers.
using System;
using AnalogDevices.Csa.Hardware.Enumerations;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Transactions;

namespace AnalogDevices.Csa.Hardware.Protocol
{
    public enum StandardHandlerId
    {
        SpiWriteRead,
        I2CWriteRead,
        GpioPortHandler,
        GpioPortDirection
    }

    public interface ISpiWriteReadHandler
    {
        bool HalfDuplex { get; set; }

        int BitsPerReadWord { get; set; }

        byte[] WriteBytes { get; set; }

        int WriteWordCount { get; set; }
    }

    public interface II2CWriteReadHandler
    {
        byte[] WriteBytes { get; set; }

        int WriteCount { get; set; }

        int ReadCount { get; set; }

        bool RepeatStart { get; set; }
    }

    public interface IGpioDirectionHandler
    {
        bool AsOutput { get; set; }

        int Port { get; set; }

        int PortMask { get; set; }
    }

    public interface IGpioWriteHandler
    {
        int Data { get; set; }

        int Port { get; set; }

        int PortMask { get; set; }
    }

    /// <summary>
    /// A bus transaction of the controller, configured through the handler interface it implements.
    /// </summary>
    public abstract class ProtocolHandler : Transaction
    {
        public bool TryConfigure<THandler>(params Action<THandler>[] settings)
        {
            if (this is THandler handler)
            {
                foreach (var setting in settings)
                {
                    setting(handler);
                }

                return true;
            }

            return false;
        }

        public bool TryGetResult<T>(out T result)
        {
            if (this.GetResult() is T typed)
            {
                result = typed;
                return true;
            }

            result = default(T);
            return false;
        }

        public bool TryGetResult(ref byte[] result)
        {
            var bytes = this.GetResult();
            if (bytes == null)
            {
                return false;
            }

            result = bytes;
            return true;
        }

        protected virtual byte[] GetResult() => null;
    }
}

namespace AnalogDevices.Csa.Hardware.Enumerations
{
    public enum HardwareState
    {
        Unknown,
        IsOutputValidMeasured
    }

    public enum ControllerAttachmentState
    {
        IsControllerInactive,
        IsControllerAttached
    }

    public enum ControllerAttachmentCategory
    {
        None,
        IsStandardActiveController
    }
}

namespace AnalogDevices.Csa.Hardware.Interfaces
{
    public interface IHardwareStateControl
    {
        event EventHandler StateChanged;

        HardwareState CurrentState { get; }
    }
}

namespace AnalogDevices.Csa.Evaluation.Device.Interfaces
{
    /// <summary>
    /// The controller board a board is attached through.
    /// </summary>
    public interface IEvalConnector
    {
        ControllerAttachmentState AttachmentState { get; }

        ControllerAttachmentCategory AttachmentCategory { get; }

        ProtocolHandler CreateHandler(StandardHandlerId handlerId);
    }
}
