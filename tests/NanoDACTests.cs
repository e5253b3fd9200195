/*
 * Loads evaluation boards of a family of DAC chips through an EvaluationHost and checks chip
 * settings and parameters. It also checks the exact bus and GPIO traffic that sequences,
 * transactions and a wizard produce. Load must run first in every test, because it sets the board
 * and chip fields that Parameter, Set and Run read. Tests change parameters with Set, queue read
 * responses with Respond, run a sequence or transaction, then compare the controller's log.
 * Several tests clear that log after setup so that only the step under test is compared.
 */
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
    /// The NanoDAC chips at work on their evaluation boards, loaded through the EvaluationHost as the example loads them.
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

        /// <summary>
        /// First throws when the chip has no parameter of that name, so a misspelt name fails the
        /// test at once.
        /// </summary>
        private IDeviceParameter Parameter(string name) => this.chip.Parameters.First(p => p.Name == name);

        /// <summary>
        /// The parameter's setter may refuse a value with ArgumentException, as
        /// CommandsRefusesACommandItDoesNotOffer checks.
        /// </summary>
        private void Set(string name, object value) => this.Parameter(name).Data = value;

        /// <summary>
        /// Fails when the chip lists no sequence of that name. TryThrow rethrows what the
        /// transaction caught, keeping its stack trace.
        /// </summary>
        private void Run(string sequenceName)
        {
            Assert.True(this.chip.Sequences.TryGetSequence(sequenceName, out var sequence));
            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
        }

        /// <summary>
        /// Turns space-separated hex into the bytes of one queued response, e.g. "34 12" gives {
        /// 0x34, 0x12 }.
        /// </summary>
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
            // Each row gives the protocol, the channel count and the Component Selector value. It
            // also names the parameter that must be true and the connector of the chip's one
            // mapped GPIO port, or null for a board with none.
            this.Load(boardName);

            Assert.Equal(protocol, this.chip.Protocol);
            Assert.Equal(channels, this.chip.Channels);
            Assert.Equal(16, this.chip.Resolution);
            // showSclk must be true exactly on SPI boards.
            Assert.Equal(protocol == "SPI", this.Parameter("showSclk").Data);
            Assert.Equal(true, this.Parameter(pane).Data);
            Assert.Equal(component, this.board.InternalParameters["Component Selector"].Data);
            // Maps each port's mapped source roots to the controller's GPIO port of that index and
            // takes its connector; a null connector expects an empty list.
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

            // 4660 is 0x1234 and forms the low 16 bits of most expected words. With Commands at
            // its default 0 the top nibble is 1, and set to 3 it becomes 3, e.g. 0x121234 then
            // 0x321234. The single-channel SPI row carries the value four bits higher, 0x12340,
            // and Dac0 reports that shifted value.
            this.Set("Input_Value_DAC" + channel, 4660L);
            this.Run("UpdateAllInputRegisters");
            this.Set("Commands", 3L);
            // The value is set again before the second run, and the log must end up holding
            // exactly one write per run.
            this.Set("Input_Value_DAC" + channel, 4660L);
            this.Run("UpdateAllInputRegisters");

            Assert.Equal(new[] { writeInput, writeAndUpdate }, this.Log);
            Assert.Equal(dacValue, this.Parameter("Dac" + channel).Data);
        }

        [Fact]
        public void InputShiftRegisterTakesEveryBitOfItsFields()
        {
            this.Load("EVAL-AD5686RSDZ");
            var shiftRegister = this.chip.myInputShiftRegister;

            // 0x1235 has its lowest bit set, so a data field that dropped bit 0 would give 0x1234.
            // The command value 3 is the top nibble of 0x32.
            Assert.Equal(3, shiftRegister.GetCommandValue(0x32, 0x1235));
            Assert.Equal(0x1235, shiftRegister.DataWord.GetValue(0x32, 0x1235, 8, 16));
        }

        [Fact]
        public void CommandsRefusesACommandItDoesNotOffer()
        {
            this.Load("EVAL-AD5686RSDZ");

            // 2 is not among the commands offered, so the setter throws and Commands keeps its
            // default 0.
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
            // RemoveEmptyEntries turns the empty traffic string into no entries; a plain Split
            // would give one empty string. In that single-channel row the read makes no bus
            // traffic. Its result 0x12340 is the set value 0x1234 four bits up, not the queued
            // response.
            Assert.Equal(traffic.Split('|', StringSplitOptions.RemoveEmptyEntries), this.Log);
        }

        [Theory]
        [InlineData("EVAL-AD5686RSDZ", 1, "SPI write 0x121234|SPI write 0x220000")]
        [InlineData("EVAL-AD5696RSDZ", 1, "I2C write 12 12 34|I2C write 22 00 00")]
        [InlineData("EVAL-AD5675SDZ", 6, "I2C write 16 12 34|I2C write 26 00 00")]
        [InlineData("EVAL-AD5679RSDZ", 12, "SPI write 0x1C1234|SPI write 0x2C0000")]
        [InlineData("EVAL-AD5676RARDZ", 3, "SPI write 0x131234|SPI write 0x200008")]
        public void SoftwareLdacLoadsItsChannel(string boardName, int channel, string traffic)
        {
            this.Load(boardName);
            this.Set("Input_Value_DAC" + channel, 4660L);

            // Each expected pair is the input write of 0x1234 followed by a word that loads the
            // channel. On the last row that second word carries 8 in its data bits, 0x200008,
            // rather than zeros.
            this.Run("Software_LDAC" + channel);

            Assert.Equal(traffic.Split('|'), this.Log);
            Assert.Equal(4660, this.Parameter("Dac" + channel).Data);
        }

        [Theory]
        [InlineData("EVAL-AD5686RSDZ", "SPI write 0x910000|SPI write 0x000000|SPI read 11 00 00", "GPIO sdp-con-a write 0x04 mask 0x0D", "GPIO sdp-con-a write 0x0C mask 0x0D")]
        [InlineData("EVAL-AD5696RARDZ", "I2C write 91 00 00|I2C read (repeated start) 00 11", "GPIO shield write 0x04 mask 0x07", "GPIO shield write 0x06 mask 0x07")]
        public void HardwareLdacLoadsTheUnmaskedChannels(string boardName, string firstReadback, string ldacLow, string ldacHigh)
        {
            this.Load(boardName);
            // Masks channel 2, so HardwareLdac must leave Dac2 at 0 while the other channels take
            // read-back values.
            this.Set("LDAC_Mask_DAC2", true);
            foreach (var value in new[] { 0x11, 0x22, 0x33, 0x44 })
            {
                // SPI responses carry the value in the first byte and I2C responses in the second,
                // matching the logged reads 11 00 00 and 00 11.
                this.host.Controller.Respond(this.chip.Protocol == "SPI" ? new[] { (byte)value, (byte)0 } : new[] { (byte)0, (byte)value });
            }

            this.Run("HardwareLdac");

            // Only the traffic of the first read-back is compared in full.
            Assert.Equal(firstReadback.Split('|'), this.Log.Take(firstReadback.Split('|').Length));
            // Keeps GPIO data writes and drops direction lines. The low write must come before the
            // high one, and there must be no others.
            Assert.Equal(new[] { ldacLow, ldacHigh }, this.Log.Where(l => l.Contains(" write 0x")).Where(l => l.StartsWith("GPIO")));
            // The expected values pair queued responses with channels by position, with the masked
            // channel at 0. No Dac ends at 0x33.
            Assert.Equal(new object[] { 0x11, 0x22, 0, 0x44 }, Enumerable.Range(0, 4).Select(i => this.Parameter("Dac" + i).Data));
        }

        [Theory]
        [InlineData(true, 32768)]
        [InlineData(false, 0)]
        public void HardwareResetClearsTheSettingsAndLoadsTheResetLevel(bool resetSelect, int dacValue)
        {
            this.Load("EVAL-AD5696RSDZ");
            // Non-default settings are applied, then the log is cleared so that only Reset's
            // traffic is checked.
            this.Set("Input_Value_DAC1", 4660L);
            this.Set("Power_Mode_DAC1", 1L);
            this.Set("GainSelector", 1L);
            this.Set("RSTSEL", resetSelect);
            this.Run("ApplySettings");
            this.Log.Clear();

            this.Run("Reset");

            // RSTSEL changes one GPIO bit. The first write is 0x0A with it and 0x08 without, and
            // afterwards the port's sent data is 0x0E or 0x0C.
            Assert.Equal(
                new[] { "GPIO sdp-con-a direction 0x3F output", "GPIO sdp-con-a write 0x0" + (resetSelect ? "A" : "8") + " mask 0x3F" },
                this.Log.Take(2));
            Assert.Equal(0x0C | (resetSelect ? 2 : 0), this.host.Controller.GpioPorts[0].SentData);
            Assert.Contains("I2C write 12 00 00", this.Log);
            Assert.Contains("I2C write 40 00 00", this.Log);
            // Assert.Equal over object arrays compares with Equals, so the types must match as
            // well. The input value must come back as BigInteger zero and the other two as int 0.
            Assert.Equal(new object[] { BigInteger.Zero, 0, 0 }, new[] { "Input_Value_DAC1", "Power_Mode_DAC1", "GainSelector" }.Select(n => this.Parameter(n).Data));
            // Every channel, not only channel 1, ends at the reset level: 32768 with RSTSEL set
            // and 0 without.
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(dacValue, this.Parameter("Dac" + i).Data));
        }

        [Theory]
        [InlineData("EVAL-AD5686RSDZ", "SPI write 0x601234", "SPI write 0x110000")]
        [InlineData("EVAL-AD5683RSDZ", "SPI write 0x480000|SPI write 0x400000", "SPI write 0x100000")]
        [InlineData("EVAL-AD5693RSDZ", "I2C write 40 80 00|I2C write 40 00 00", "I2C write 10 00 00")]
        [InlineData("EVAL-AD5675SDZ", "I2C write 60 12 34", "I2C write 10 00 00")]
        public void SoftwareResetSendsTheResetThenClearsTheSettings(string boardName, string reset, string clearedInput)
        {
            this.Load(boardName);
            this.Set("Input_Value_DAC0", 4660L);
            this.Set("GainSelector", 1L);
            this.Run("ApplySettings");
            this.Log.Clear();

            this.Run("SoftwareReset");

            // The reset words must lead the log, and the cleared input write may come anywhere
            // after them. The settings were made non-default beforehand so that clearing them is
            // visible.
            Assert.Equal(reset.Split('|'), this.Log.Take(reset.Split('|').Length));
            Assert.Equal(BigInteger.Zero, this.Parameter("Input_Value_DAC0").Data);
            Assert.Equal(0, this.Parameter("GainSelector").Data);
            Assert.Contains(clearedInput, this.Log.Skip(reset.Split('|').Length));
        }

        [Theory]
        [InlineData("EVAL-AD5686RSDZ", "sdp-con-a", "0x0D", "0x0C", "0x0D")]
        [InlineData("EVAL-AD5686RARDZ", "shield", "0x07", "0x06", "0x07")]
        public void WriteGpiosWritesOnlyChangedPorts(string boardName, string connector, string mask, string before, string after)
        {
            this.Load(boardName);

            // The second run changes nothing and so must log nothing. Only the GAIN change makes
            // the third run write, turning the low bit on (0x0C to 0x0D, 0x06 to 0x07). Each write
            // is preceded by its direction line.
            this.Run("WriteGpios");
            this.Run("WriteGpios");
            this.Set("GAIN", true);
            this.Run("WriteGpios");

            Assert.Equal(
                new[]
                {
                    $"GPIO {connector} direction {mask} output", $"GPIO {connector} write {before} mask {mask}",
                    $"GPIO {connector} direction {mask} output", $"GPIO {connector} write {after} mask {mask}"
                },
                this.Log);
        }

        [Theory]
        [InlineData("EVAL-AD5686RSDZ", 1, 2, "GPIO sdp-con-a write 0x0D mask 0x0D")]
        [InlineData("EVAL-AD5686RSDZ", 0, 1, "GPIO sdp-con-a write 0x0C mask 0x0D")]
        [InlineData("EVAL-AD5676RARDZ", 1, 2, "SPI write 0x700004")]
        public void InitialConfigurationWizardSetsTheGain(string boardName, int gainSelector, int gain, string lastWrite)
        {
            this.Load(boardName);
            var shown = new List<string>();

            // Run calls the controller's Initialize before this callback, so IsHidden reflects
            // what Initialize hid. Run returns true only when every step validates and the
            // controller's action succeeds.
            var done = this.chip.Wizards.Single(w => w.Id == "Initial_Config").Run(wizard =>
            {
                var parameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
                shown.AddRange(parameters.Where(p => !p.IsHidden).Select(p => p.Name));
                parameters.GetWizardParameter("GainSelector").Parameter.Data = gainSelector;
            });

            Assert.True(done);
            // Only GainSelector may be left visible in the Initial_Config steps.
            Assert.Equal(new[] { "GainSelector" }, shown);
            // On these rows OutputGainIndicator is GainSelector plus one. The gain reaches the
            // board as the last logged write: a GPIO write where the board has a connector, and an
            // SPI word on the board that the first theory lists with none.
            Assert.Equal(gain, this.Parameter("OutputGainIndicator").Data);
            Assert.Equal(lastWrite, this.Log.Last());
        }
    }
}
