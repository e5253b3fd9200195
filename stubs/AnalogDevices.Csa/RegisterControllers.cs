// Stand-in for the evaluation host SDK (AnalogDevices.Csa): the SPI and I2C register controllers the
// plug-ins derive from. Not the real SDK; written from what the plug-ins call and override.
using System;
using System.Numerics;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Transactions;

namespace AnalogDevices.Csa.Evaluation.Chips.Standard
{
    public abstract class RegisterControllerBase : IRegisterController
    {
        public DeviceBase Parent { get; set; }

        public abstract void WriteRegisters(params IRegister[] registers);

        public abstract BigInteger[] ReadRegisters(params IRegister[] registers);

        protected virtual void CheckHandler()
        {
            if (this.Parent == null)
            {
                throw new InvalidOperationException("The register controller has no parent chip");
            }
        }
    }

    /// <summary>
    /// Writes (address &lt;&lt; payload width | data) as one little-endian SPI word; reads send the read command
    /// and decode the word clocked back.
    /// </summary>
    public class SpiRegisterControllerBase : RegisterControllerBase
    {
        public SpiRegisterControllerBase(bool duplexReadRequired, int addressWidth, int commandWidth, int payloadWidth)
        {
            this.DuplexReadRequired = duplexReadRequired;
            this.CommandWidth = commandWidth;
            this.PayloadWidth = payloadWidth;
        }

        protected bool DuplexReadRequired { get; }

        protected int CommandWidth { get; }

        protected int PayloadWidth { get; }

        protected ProtocolHandler SpiWriter { get; private set; }

        protected ProtocolHandler SpiReader { get; private set; }

        public override void WriteRegisters(params IRegister[] registers)
        {
            this.CheckHandler();
            foreach (var register in registers)
            {
                this.Transfer(this.SpiWriter, this.GetWriteCommandBytes(register));
            }
        }

        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
            this.CheckHandler();
            var values = new BigInteger[registers.Length];
            for (int i = 0; i < registers.Length; i++)
            {
                this.Transfer(this.SpiReader, this.GetReadCommandBytes(registers[i]));
                if (!this.SpiReader.TryGetResult(out byte[] bytes))
                {
                    throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.NoResponse), "Register Read failed, result not available");
                }

                values[i] = this.ProcessRawReadData(registers[i], bytes);
            }

            return values;
        }

        protected override void CheckHandler()
        {
            base.CheckHandler();
            this.SpiWriter ??= this.Parent.LookupHandler(StandardHandlerId.SpiWriteRead);
            this.SpiReader ??= this.Parent.LookupHandler(StandardHandlerId.SpiWriteRead);
        }

        protected virtual byte[] GetWriteCommandBytes(IRegister reg) =>
            ((new BigInteger(reg.Address) << this.PayloadWidth) | reg.Data).ToByteArray(isUnsigned: true);

        protected virtual byte[] GetReadCommandBytes(IRegister reg) =>
            (new BigInteger(reg.Address) << this.PayloadWidth).ToByteArray(isUnsigned: true);

        protected virtual BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes) =>
            new BigInteger(wordBytes, isUnsigned: true) & ((BigInteger.One << this.PayloadWidth) - 1);

        private void Transfer(ProtocolHandler handler, byte[] bytes)
        {
            handler.TryConfigure<ISpiWriteReadHandler>(
                spi => spi.HalfDuplex = !this.DuplexReadRequired,
                spi => spi.BitsPerReadWord = this.CommandWidth + this.PayloadWidth,
                spi => spi.WriteBytes = bytes,
                spi => spi.WriteWordCount = 1);
            TransactionManager.ExecuteTransaction(handler);
            handler.TryThrow();
        }
    }

    public class AdiSpiRegisterController : SpiRegisterControllerBase
    {
        public AdiSpiRegisterController(bool duplexReadRequired = false, int addressWidth = 8, int dataWidth = 16)
            : base(duplexReadRequired, addressWidth, addressWidth, dataWidth)
        {
        }
    }

    /// <summary>
    /// I2C register controller; its reads decode the bytes most significant first when <see cref="MsbFirst"/>.
    /// </summary>
    public abstract class DynamicI2CRegisterController : RegisterControllerBase
    {
        protected DynamicI2CRegisterController(bool msbFirst, int addressWidth, bool repeatedStartRead)
        {
            this.MsbFirst = msbFirst;
        }

        protected bool MsbFirst { get; }

        protected virtual BigInteger ProcessRawReadData(IRegister reg, byte[] bytes) =>
            new BigInteger(bytes, isUnsigned: true, isBigEndian: this.MsbFirst);
    }
}
