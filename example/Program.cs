// The host's part, for a person: loads a board by its name through the stand-in EvaluationHost, then reads
// one command a line and prints the lines each command adds to the stand-in controller's bus log.
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Boards;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Wizard.ViewModels;
using AnalogDevices.Csa.Transactions;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Main exits with 2 on a wrong argument count or when LoadBoard rejects the name with an
        /// ArgumentException. Otherwise it reads commands until end of input or "quit" and returns
        /// 0. Any exception from a command is printed and the loop goes on, so one bad line never
        /// ends the session.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- BOARD-NAME");
                return 2;
            }

            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            var host = new EvaluationHost();
            BoardBase board;
            try
            {
                board = host.LoadBoard(args[0]);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine("error: " + ex.Message);
                return 2;
            }

            // A board without chips selects the board itself, which works because BoardBase is
            // used as a DeviceBase here.
            DeviceBase device = board.Chips.FirstOrDefault() ?? (DeviceBase)board;
            Console.WriteLine($"{board.Name} loaded with {string.Join(", ", board.Chips.Select(c => c.Name))}; {device.Name} selected");

            // Log entries written while loading count as already printed. If loading left 3
            // entries, the first command's output starts at the fourth.
            var printed = host.Controller.Log.Count;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                if (words[0] == "quit")
                {
                    break;
                }

                try
                {
                    // When Execute throws, the assignment is skipped, so the previous selection
                    // stays.
                    device = Execute(host, board, device, words);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }

                // The log is printed even after a failed command, so bus traffic sent before the
                // failure still shows.
                foreach (var entry in host.Controller.Log.Skip(printed))
                {
                    Console.WriteLine("  bus: " + entry);
                }

                printed = host.Controller.Log.Count;
            }

            return 0;
        }

        /// <summary>
        /// Execute dispatches on the first word and returns the device that is selected afterwards.
        /// A missing argument makes words[1] or words[2] throw IndexOutOfRangeException, which Main
        /// prints like any other error.
        /// </summary>
        private static DeviceBase Execute(EvaluationHost host, BoardBase board, DeviceBase device, string[] words)
        {
            switch (words[0])
            {
                case "chips":
                    Console.WriteLine($"board {board.Name}: {string.Join(", ", board.Chips.Select(c => c == device ? c.Name + " (selected)" : c.Name))}");
                    break;
                case "chip":
                    // A name equal to the board's name selects the board. Otherwise the first chip
                    // with that exact name is selected, and no match throws.
                    device = words[1] == board.Name ? board : board.Chips.FirstOrDefault(c => c.Name == words[1]) ?? throw new ArgumentException($"no chip named {words[1]}");
                    Console.WriteLine($"{device.Name} selected");
                    break;
                case "params":
                    foreach (var parameter in device.Parameters)
                    {
                        Console.WriteLine($"{parameter.Name} = {parameter.Data}{(parameter.IsDirty ? " (changed)" : string.Empty)}");
                    }

                    break;
                case "get":
                    Console.WriteLine($"{words[1]} = {Find(device, words[1]).Data}");
                    break;
                case "set":
                    // The value is read back after setting, so the printed text is what the
                    // parameter holds after its own conversion, not what was typed.
                    Find(device, words[1]).Data = Value(words[2]);
                    Console.WriteLine($"{words[1]} = {Find(device, words[1]).Data}");
                    break;
                case "run":
                    // A failing sequence does not throw here; the failure is reported through
                    // HasException and printed as "failed".
                    if (!device.Sequences.TryGetSequence(words[1], out var sequence))
                    {
                        throw new ArgumentException($"{device.Name} has no sequence {words[1]}");
                    }

                    TransactionManager.ExecuteTransaction(sequence);
                    Console.WriteLine(sequence.HasException ? $"{words[1]} failed: {sequence.Exception.Message}" : $"{words[1]} done");
                    break;
                case "wizard":
                    // Only the first wizard is run. Its callback lists the visible parameters of
                    // all steps, then sets each name=value argument. A word without '=' leaves
                    // entry[1] out of range and throws.
                    var done = device.Wizards.First().Run(wizard =>
                    {
                        var parameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
                        Console.WriteLine("wizard shows: " + string.Join(", ", parameters.Where(p => !p.IsHidden).Select(p => p.Name)));
                        foreach (var entry in words.Skip(1).Select(w => w.Split('=')))
                        {
                            parameters.GetWizardParameter(entry[0]).Parameter.Data = Value(entry[1]);
                        }
                    });
                    Console.WriteLine(done ? "wizard finished" : "wizard failed");
                    break;
                case "read":
                    // (long) unboxes the result of Value, so an address that is not a number
                    // throws InvalidCastException. The cast to int drops the high bits of larger
                    // values.
                    var read = new ReadRegisterTransaction { Context = device, Address = (int)(long)Value(words[1]) };
                    TransactionManager.ExecuteTransaction(read);
                    read.TryThrow();
                    // The hex form is padded to at least four digits, so 255 prints as 0x00FF.
                    Console.WriteLine($"{words[1]} = {read.Result} (0x{(long)read.Result:X4})");
                    break;
                case "write":
                    var write = new WriteRegisterTransaction { Context = device, Address = (int)(long)Value(words[1]), Data = (long)Value(words[2]) };
                    TransactionManager.ExecuteTransaction(write);
                    write.TryThrow();
                    break;
                case "respond":
                    // Each word is read as a hex byte, so "respond 1A ff" queues 0x1A and 0xFF. A
                    // value above FF throws.
                    host.Controller.Respond(words.Skip(1).Select(w => Convert.ToByte(w, 16)).ToArray());
                    break;
                case "attach":
                    host.Controller.Attach();
                    break;
                case "detach":
                    host.Controller.Detach();
                    break;
                default:
                    throw new ArgumentException($"unknown command {words[0]}");
            }

            return device;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and the first parameter with the name wins.
        /// </summary>
        private static IDeviceParameter Find(DeviceBase device, string name) =>
            device.Parameters.FirstOrDefault(p => p.Name == name) ?? throw new ArgumentException($"{device.Name} has no parameter {name}");

        /// <summary>
        /// A number (decimal or 0x hex) as a long; anything else stays text for the parameter to convert.
        /// </summary>
        private static object Value(string text)
        {
            // The prefix test ignores case, so "0X10" gives 16. Prepending "0" stops the top digit
            // from being read as a sign: "0xFF" parses as 0FF, which is 255 rather than -1. The
            // cast to long throws OverflowException past long's range, as with 0x8000000000000000.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return (long)BigInteger.Parse("0" + text.Substring(2), NumberStyles.HexNumber);
            }

            // Text such as "1.5" or "on" fails long parsing and is returned unchanged as a string.
            return long.TryParse(text, out var number) ? number : (object)text;
        }
    }
}
