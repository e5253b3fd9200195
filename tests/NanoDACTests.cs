using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Boards;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Wizard.ViewModels;
using AnalogDevices.Csa.Transactions;
using Chip.NanoDAC;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs of the NanoDAC chips on their evaluation boards, loaded through the EvaluationHost as the example loads them.
    /// </summary>
    public class NanoDACTests
    {
        private readonly EvaluationHost host = new EvaluationHost();
        private BoardBase board;
        private NanoDACChip chip;

        private List<string> Log => this.host.Controller.Log;

        private void Load(string boardName)
        {
            this.board = this.host.LoadBoard(boardName);
            this.chip = (NanoDACChip)this.board.Chips.Single();
        }

        private IDeviceParameter Parameter(string name) => this.chip.Parameters.First(p => p.Name == name);

        private void Set(string name, object value) => this.Parameter(name).Data = value;

        private void Run(string sequenceName)
        {
            Assert.True(this.chip.Sequences.TryGetSequence(sequenceName, out var sequence));
            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
        }

        private void Respond(string hex) => this.host.Controller.Respond(hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray());

        [Theory]
        [InlineData("EVAL-AD5675SDZ", "I2C", 8, 0, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5675ARDZ", "I2C", 8, 6, "Channels 0-3", "shield")]
        [InlineData("EVAL-AD5675RSDZ", "I2C", 8, 0, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5675RARDZ", "I2C", 8, 6, "Channels 0-3", "shield")]
        [InlineData("EVAL-AD5676SDZ", "SPI", 8, 1, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5676ARDZ", "SPI", 8, 7, "Channels 0-3", "shield")]
        [InlineData("EVAL-AD5676RSDZ", "SPI", 8, 1, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5676R2ARDZ", "SPI", 8, 7, "Channels 0-3", "shield")]
        [InlineData("EVAL-AD5676RARDZ", "SPI", 8, 5, "Channels 0-3", null)]
        [InlineData("EVAL-AD5677RSDZ", "SPI", 16, 4, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5679RSDZ", "SPI", 16, 4, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5683RSDZ", "SPI", 1, 2, "Single", "sdp-con-a")]
        [InlineData("EVAL-AD5683RARDZ", "SPI", 1, 8, "Single", "shield")]
        [InlineData("EVAL-AD5686RSDZ", "SPI", 4, 3, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5686RARDZ", "SPI", 4, 9, "Channels 0-3", "shield")]
        [InlineData("EVAL-AD5693RSDZ", "I2C", 1, 2, "Single", "sdp-con-a")]
        [InlineData("EVAL-AD5693RARDZ", "I2C", 1, 8, "Single", "shield")]
        [InlineData("EVAL-AD5696RSDZ", "I2C", 4, 3, "Channels 0-3", "sdp-con-a")]
        [InlineData("EVAL-AD5696RARDZ", "I2C", 4, 9, "Channels 0-3", "shield")]
        public void EachBoardLoadsItsChipFromItsSpaceFile(string boardName, string protocol, int channels, int component, string pane, string connector)
        {
            this.Load(boardName);

            Assert.Equal(protocol, this.chip.Protocol);
            Assert.Equal(channels, this.chip.Channels);
            Assert.Equal(16, this.chip.Resolution);
            Assert.Equal(protocol == "SPI", this.Parameter("showSclk").Data);
            Assert.Equal(true, this.Parameter(pane).Data);
            Assert.Equal(component, this.board.InternalParameters["Component Selector"].Data);
            var ports = this.chip.Ports.SelectMany(p => p.MappedSourcePortRoots).Select(p => this.host.Controller.GpioPorts[p.Index].Connector);
            Assert.Equal(connector == null ? new string[0] : new[] { connector }, ports);
        }

        [Theory]
        [InlineData("EVAL-AD5686RSDZ", 1, "SPI write 0x121234", "SPI write 0x321234", 4660)]
        [InlineData("EVAL-AD5676RSDZ", 1, "SPI write 0x111234", "SPI write 0x311234", 4660)]
        [InlineData("EVAL-AD5683RSDZ", 0, "SPI write 0x112340", "SPI write 0x312340", 0x12340)]
        [InlineData("EVAL-AD5696RSDZ", 1, "I2C write 12 12 34", "I2C write 32 12 34", 4660)]
        [InlineData("EVAL-AD5693RSDZ", 0, "I2C write 10 12 34", "I2C write 30 12 34", 4660)]
        public void InputRegistersAreWrittenWithTheChosenCommand(string boardName, int channel, string writeInput, string writeAndUpdate, int dacValue)
        {
            this.Load(boardName);

            this.Set("Input_Value_DAC" + channel, 4660L);
            this.Run("UpdateAllInputRegisters");
            this.Set("Commands", 3L);
            this.Set("Input_Value_DAC" + channel, 4660L);
            this.Run("UpdateAllInputRegisters");

            Assert.Equal(new[] { writeInput, writeAndUpdate }, this.Log);
            Assert.Equal(dacValue, this.Parameter("Dac" + channel).Data);
        }

        [Fact]
        public void CommandsRefusesACommandItDoesNotOffer()
        {
            this.Load("EVAL-AD5686RSDZ");

            Assert.Throws<ArgumentException>(() => this.Set("Commands", 2L));
            Assert.Equal(0, this.Parameter("Commands").Data);
        }

        [Theory]
        [InlineData("EVAL-AD5686RSDZ", 0x11, "34 12", "SPI write 0x910000|SPI write 0x000000|SPI read 34 12 00", 0x1234)]
        [InlineData("EVAL-AD5696RSDZ", 0x11, "12 34", "I2C write 91 00 00|I2C read (repeated start) 12 34", 0x1234)]
        [InlineData("EVAL-AD5683RSDZ", 0x1, "12 34", "", 0x12340)]
        public void InputRegistersAreReadBack(string boardName, int address, string response, string traffic, int value)
        {
            this.Load(boardName);
            this.Set("Input_Value_DAC0", 0x1234L);
            this.Respond(response);

            var read = new ReadRegisterTransaction { Context = this.chip, Address = address };
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            Assert.Equal(value, (int)read.Result);
            Assert.Equal(traffic.Split('|', StringSplitOptions.RemoveEmptyEntries), this.Log);
        }
    }
}
