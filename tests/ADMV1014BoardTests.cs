using System;
using System.Linq;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Transactions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs of EVAL-ADMV1014, loaded through the EvaluationHost as the example loads it.
    /// </summary>
    public class ADMV1014BoardTests
    {
        private readonly EvaluationHost host = new EvaluationHost();

        private StandardMemoryChip LoadChip(string name) =>
            (StandardMemoryChip)this.host.LoadBoard("EVAL-ADMV1014").Chips.First(c => c.Name == name);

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

            voltage.Data = 1000m;
            Assert.Equal((byte)78, dataBits.Data);
            Run(chip, "ApplySettings");
            Assert.Equal(new[] { "SPI write 0x1380" }, this.host.Controller.Log);

            dataBits.Data = (byte)255;
            Assert.Equal(3287.109375m, voltage.Data);

            Assert.Throws<ArgumentException>(() => voltage.Data = 5000m);
            Assert.Equal(3287.109375m, voltage.Data);
            Assert.Single(this.host.Controller.Log);
        }
    }
}
