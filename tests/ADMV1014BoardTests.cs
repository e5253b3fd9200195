/*
 * Drives both chips of one loaded board through the host's fake controller and checks the exact
 * bus words it logs. xUnit builds a new class instance for each test, so each test gets a fresh
 * EvaluationHost and its log holds only that test's traffic. Read responses are queued with
 * Respond before the step that reads. Register access goes either through a named sequence (Run)
 * or through a register transaction run directly.
 */
using System;
using System.Linq;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Transactions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// EVAL-ADMV1014 at work (AD5601 control DAC, ADMV1014 chip), loaded through the EvaluationHost as the example loads it.
    /// </summary>
    public class ADMV1014BoardTests
    {
        /// <summary>
        /// Expected tail of a full register read. For each address a from 0 to 11 it holds a write
        /// of ((a | 0x40) &lt;&lt; 1) in six hex digits, then a read answered with zeros. For
        /// example, a = 0 gives 0x000080 and a = 11 gives 0x000096.
        /// </summary>
        private static readonly string[] ReadEveryRegister = Enumerable.Range(0, 12)
            .SelectMany(a => new[] { $"SPI write 0x0000{(a | 0x40) << 1:X2}", "SPI read 00 00 00" }).ToArray();

        private readonly EvaluationHost host = new EvaluationHost();

        private StandardMemoryChip LoadChip(string name) =>
            (StandardMemoryChip)this.host.LoadBoard("EVAL-ADMV1014").Chips.First(c => c.Name == name);

        /// <summary>
        /// ExecuteTransaction stores a failure on the transaction instead of throwing, so TryThrow
        /// is needed to make the test fail with the original exception.
        /// </summary>
        private static void Run(StandardMemoryChip chip, string sequenceName)
        {
            Assert.True(chip.Sequences.TryGetSequence(sequenceName, out var sequence));
            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
        }

        [Fact]
        public void AD5601VoltageSetsDataBitsAndIsWrittenAsOneWord()
        {
            var chip = this.LoadChip("AD5601");
            var voltage = chip.Parameters.First(p => p.Name == "VCTRL_Voltage");
            var dataBits = chip.Parameters.First(p => p.Name == "DataBits");

            // 0x1380 is 78 << 6, so the data bits sit six places up in the written word. Setting
            // the voltage alone puts nothing on the bus.
            voltage.Data = 1000m;
            Assert.Equal((byte)78, dataBits.Data);
            Run(chip, "ApplySettings");
            Assert.Equal(new[] { "SPI write 0x1380" }, this.host.Controller.Log);

            dataBits.Data = (byte)255;
            Assert.Equal(3287.109375m, voltage.Data);

            // An out-of-range voltage throws and leaves both the value and the single logged write
            // unchanged.
            Assert.Throws<ArgumentException>(() => voltage.Data = 5000m);
            Assert.Equal(3287.109375m, voltage.Data);
            Assert.Single(this.host.Controller.Log);
        }

        [Fact]
        public void ADMV1014RegistersAreWrittenWithOddParityAndReadBack()
        {
            var chip = this.LoadChip("ADMV1014");
            // 0x0FB011 equals 7 << 17 | 0xd808 << 1 | 1. The bits above the lowest number eight,
            // so the lowest bit is set to make the count odd.
            var write = new WriteRegisterTransaction { Context = chip, Address = 0x07, Data = 0xd808 };
            TransactionManager.ExecuteTransaction(write);
            write.TryThrow();

            // Queued before the read so that the read consumes it; the chip must turn the bytes 22
            // 01 00 into 0x8091.
            this.host.Controller.Respond(0x22, 0x01);
            var read = new ReadRegisterTransaction { Context = chip, Address = 0x00 };
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();

            Assert.Equal(0x8091, (int)read.Result);
            Assert.Equal(new[] { "SPI write 0x0FB011", "SPI write 0x000080", "SPI read 22 01 00" }, this.host.Controller.Log);
        }

        [Fact]
        public void ResetTakesTheBranchOfTheVersionItReads()
        {
            var chip = this.LoadChip("ADMV1014");
            // Reset's two reads take these in order. 00 00 answers the read after 0x00008C, and 22
            // 01 answers the version read after 0x000080, which picks the three writes that follow
            // it.
            this.host.Controller.Respond(0x00, 0x00);
            this.host.Controller.Respond(0x22, 0x01);

            Run(chip, "Reset");

            var expected = new[]
            {
                "SPI write 0x008120", "SPI write 0x010120", "SPI write 0x008123", "SPI write 0x010123",
                "SPI write 0x008125", "SPI write 0x010123", "SPI write 0x008126", "SPI write 0x010126",
                "SPI write 0x00008C", "SPI read 00 00 00", "SPI write 0x0CABAA",
                "SPI write 0x000080", "SPI read 22 01 00",
                "SPI write 0x008123", "SPI write 0x010123", "SPI write 0x0CABAA",
                "SPI write 0x0FB011", "SPI write 0x144723", "SPI write 0x16E4F9", "SPI write 0x0662AF"
            };
            Assert.Equal(expected.Concat(ReadEveryRegister), this.host.Controller.Log);
        }

        [Fact]
        public void ResetWithNoVersionReadTakesNoBranch()
        {
            var chip = this.LoadChip("ADMV1014");

            // With nothing queued the version read gets zeros, and 0x0FB011 follows that read
            // directly with no branch writes between them.
            Run(chip, "Reset");

            var log = this.host.Controller.Log;
            var versionRead = log.IndexOf("SPI write 0x000080");
            Assert.Equal("SPI write 0x0FB011", log[versionRead + 2]);
        }

        [Fact]
        public void AttachRunsTheStartUpOnceUntilDetached()
        {
            this.host.LoadBoard("EVAL-ADMV1014");
            var controller = this.host.Controller;
            // Counts the register 7 write from the second test as the marker of one start-up run.
            int MixerStartUps() => controller.Log.Count(l => l == "SPI write 0x0FB011");

            controller.Attach();
            Assert.Equal(1, MixerStartUps());
            controller.Attach();
            Assert.Equal(1, MixerStartUps());
            controller.Detach();
            controller.Attach();
            Assert.Equal(2, MixerStartUps());
        }
    }
}
