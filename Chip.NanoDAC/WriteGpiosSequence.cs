/*
 * Writes the direction and output data of each dirty GPIO port to the hardware. When the context
 * provides GPIO ports, DoInvoke flattens each port's mapped source port roots and keeps only the
 * dirty ones. For each of those, it configures and runs the port-direction handler, then the
 * port-write handler. After each handler runs, it checks for errors before going on. If the
 * context is not an IGpioPortProvider, nothing is written.
 */
using System;
using System.Linq;
using AnalogDevices.Csa.Constructs;
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Constructs.Collections;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Device;
using AnalogDevices.Csa.Evaluation.Device.Interfaces;
using AnalogDevices.Csa.Evaluation.Devices;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.Hardware;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Transactions;

namespace Chip.NanoDAC
{
    /// <summary>
    /// -------------------------------------------------------------------
    /// <para>  Sets the configuration for all GPIO's</para> 
    /// </summary>
    [ContextName("WriteGpios")]
    public class WriteGpiosSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            IEvalConnector connector = null;
            Context.ResolveController(null, out connector);
            // Both handlers are looked up once and reconfigured for every port in the loop.
            ProtocolHandler gpioHandler = Context.LookupHandler(StandardHandlerId.GpioPortHandler);
            ProtocolHandler gpioDirHandler = Context.LookupHandler(StandardHandlerId.GpioPortDirection);

            if (Context is IGpioPortProvider provider)
            {
                // Ports that are not dirty are skipped, so unchanged ports cause no hardware
                // traffic.
                foreach (var port in provider.Ports.SelectMany(p => p.MappedSourcePortRoots).Where(p => p.IsDirty))
                {
                    // For each port, the direction step runs before the data step. The port's
                    // Direction value is the port mask in both configurations.
                    gpioDirHandler.TryConfigure<IGpioDirectionHandler>(
                        gp => gp.AsOutput = true,
                        gp => gp.Port = port.Index,
                        gp => gp.PortMask = port.Direction
                    );
                    TransactionManager.ExecuteTransaction(gpioDirHandler);
                    // Calling TryThrow right after each execution lets an error end the sequence
                    // before the next handler or port is processed.
                    gpioDirHandler.TryThrow();

                    // The write handler gets the same port index and mask as the direction step,
                    // plus the port's Data.
                    gpioHandler.TryConfigure<IGpioWriteHandler>(
                        gp => gp.Data = port.Data,
                        gp => gp.PortMask = port.Direction,
                        gp => gp.Port = port.Index
                    );
                    TransactionManager.ExecuteTransaction(gpioHandler);
                    gpioHandler.TryThrow();
                }
            }
        }

   
    }//End WriteGpiosSequence
}
