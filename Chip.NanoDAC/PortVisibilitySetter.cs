/*
 * Gives the list of pad names for a device name. The constructor fills the list once, through a
 * switch on the exact name, and GetPadList hands back that same list. The device sets differ in
 * how many VOUT pads they have (one, four, eight or sixteen) and in which address, interface and
 * control pads they include. GND, VDD, VLOGIC, VOUT0 and VREF appear in every set, and VREF is
 * always the last entry.
 */
using AnalogDevices.Csa.Evaluation;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.MemoryMap.Standard;
using AnalogDevices.Csa.Hardware;
using AnalogDevices.Csa.Hardware.Protocol;
using AnalogDevices.Csa.Transactions;
using System.Collections.Generic;

namespace Chip.NanoDAC
{
    internal class PortVisibilitySetter
    {
        /// <summary>
        /// Filled only by the constructor; it stays empty when the name matches no case.
        /// </summary>
        List<string> padNames = new List<string>();

        /// <summary>
        /// Returns the live list, not a copy, so a caller that adds or removes names changes what
        /// later calls return.
        /// </summary>
        public List<string> GetPadList()
        {
            return padNames;
        }

        /// <summary>
        /// The device name only picks which names are added; it is not stored.
        /// </summary>
        public PortVisibilitySetter(string deviceName)
        {

            // The string switch is case-sensitive and exact: "ad5675", an unknown name or null
            // matches nothing and leaves the list empty without throwing.
            switch (deviceName)
            {
                // 20 pads in alphabetical order: A0, A1, GAIN, GND, LDAC, RESET, RSTSEL, SCL, SDA,
                // VDD, VLOGIC, VOUT0 to VOUT7 and VREF.
                case "AD5675":
                    padNames.Add("A0"); 
                    padNames.Add("A1"); 
                    padNames.Add("GAIN"); 
                    padNames.Add("GND"); 
                    padNames.Add("LDAC"); 
                    padNames.Add("RESET"); 
                    padNames.Add("RSTSEL"); 
                    padNames.Add("SCL"); 
                    padNames.Add("SDA"); 
                    padNames.Add("VDD"); 
                    padNames.Add("VLOGIC"); 
                    padNames.Add("VOUT0"); 
                    padNames.Add("VOUT1"); 
                    padNames.Add("VOUT2"); 
                    padNames.Add("VOUT3"); 
                    padNames.Add("VOUT4"); 
                    padNames.Add("VOUT5"); 
                    padNames.Add("VOUT6"); 
                    padNames.Add("VOUT7"); 
                    padNames.Add("VREF"); 
                    // Every case ends in break, so no list picks up another case's pads.
                    break;
                // The same 20 pads, in the same order, as the AD5675 case.
                case "AD5675R":
                    padNames.Add("A0");
                    padNames.Add("A1");
                    padNames.Add("GAIN");
                    padNames.Add("GND");
                    padNames.Add("LDAC");
                    padNames.Add("RESET");
                    padNames.Add("RSTSEL");
                    padNames.Add("SCL");
                    padNames.Add("SDA");
                    padNames.Add("VDD");
                    padNames.Add("VLOGIC");
                    padNames.Add("VOUT0");
                    padNames.Add("VOUT1");
                    padNames.Add("VOUT2");
                    padNames.Add("VOUT3");
                    padNames.Add("VOUT4");
                    padNames.Add("VOUT5");
                    padNames.Add("VOUT6");
                    padNames.Add("VOUT7");
                    padNames.Add("VREF");
                    break;
                // 20 pads: the AD5675 set with A0, A1, SCL and SDA replaced by SCLK, SDIN, SDO and
                // SYNC.
                case "AD5676":
                    padNames.Add("GAIN");
                    padNames.Add("GND");
                    padNames.Add("LDAC");
                    padNames.Add("RESET");
                    padNames.Add("RSTSEL");
                    padNames.Add("SCLK");
                    padNames.Add("SDIN");
                    padNames.Add("SDO");
                    padNames.Add("SYNC");
                    padNames.Add("VDD");
                    padNames.Add("VLOGIC");
                    padNames.Add("VOUT0");
                    padNames.Add("VOUT1");
                    padNames.Add("VOUT2");
                    padNames.Add("VOUT3");
                    padNames.Add("VOUT4");
                    padNames.Add("VOUT5");
                    padNames.Add("VOUT6");
                    padNames.Add("VOUT7");
                    padNames.Add("VREF");
                    break;
                // Identical to the AD5676 list.
                case "AD5676R":
                    padNames.Add("GAIN");
                    padNames.Add("GND");
                    padNames.Add("LDAC");
                    padNames.Add("RESET");
                    padNames.Add("RSTSEL");
                    padNames.Add("SCLK");
                    padNames.Add("SDIN");
                    padNames.Add("SDO");
                    padNames.Add("SYNC");
                    padNames.Add("VDD");
                    padNames.Add("VLOGIC");
                    padNames.Add("VOUT0");
                    padNames.Add("VOUT1");
                    padNames.Add("VOUT2");
                    padNames.Add("VOUT3");
                    padNames.Add("VOUT4");
                    padNames.Add("VOUT5");
                    padNames.Add("VOUT6");
                    padNames.Add("VOUT7");
                    padNames.Add("VREF");
                    break;
                // 17 pads: the AD5676 set without GAIN, LDAC and RESET; RSTSEL and all eight VOUT
                // pads remain.
                case "AD5676R_WLCSP":
                    padNames.Add("GND");
                    padNames.Add("RSTSEL");
                    padNames.Add("SCLK");
                    padNames.Add("SDIN");
                    padNames.Add("SDO");
                    padNames.Add("SYNC");
                    padNames.Add("VDD");
                    padNames.Add("VLOGIC");
                    padNames.Add("VOUT0");
                    padNames.Add("VOUT1");
                    padNames.Add("VOUT2");
                    padNames.Add("VOUT3");
                    padNames.Add("VOUT4");
                    padNames.Add("VOUT5");
                    padNames.Add("VOUT6");
                    padNames.Add("VOUT7");
                    padNames.Add("VREF");
                    break;
                // 12 pads with a single output, VOUT0. There is no GAIN pad, but LDAC, RESET,
                // RSTSEL and the SCLK, SDIN, SDO and SYNC pads are listed.
                case "AD5683R":
                    padNames.Add("GND");
                    padNames.Add("LDAC");
                    padNames.Add("RESET");
                    padNames.Add("RSTSEL");
                    padNames.Add("SCLK");
                    padNames.Add("SDIN");
                    padNames.Add("SDO");
                    padNames.Add("SYNC");
                    padNames.Add("VDD");
                    padNames.Add("VLOGIC");
                    padNames.Add("VOUT0");
                    padNames.Add("VREF");
                    break;
                // 16 pads: the AD5676 set reduced to the four outputs VOUT0 to VOUT3.
                case "AD5686R":
                    padNames.Add("GAIN"); 
                    padNames.Add("GND"); 
                    padNames.Add("LDAC"); 
                    padNames.Add("RESET"); 
                    padNames.Add("RSTSEL"); 
                    padNames.Add("SCLK"); 
                    padNames.Add("SDIN"); 
                    padNames.Add("SDO"); 
                    padNames.Add("SYNC"); 
                    padNames.Add("VDD"); 
                    padNames.Add("VLOGIC"); 
                    padNames.Add("VOUT0"); 
                    padNames.Add("VOUT1"); 
                    padNames.Add("VOUT2"); 
                    padNames.Add("VOUT3"); 
                    padNames.Add("VREF");
                    break;
                // 11 pads: a single address pad A0, SCL and SDA, and one output, VOUT0; neither A1
                // nor GAIN appears.
                case "AD5693R":
                    padNames.Add("A0"); 
                    padNames.Add("GND"); 
                    padNames.Add("LDAC");
                    padNames.Add("RESET"); 
                    padNames.Add("RSTSEL"); 
                    padNames.Add("SCL"); 
                    padNames.Add("SDA"); 
                    padNames.Add("VDD"); 
                    padNames.Add("VLOGIC"); 
                    padNames.Add("VOUT0"); 
                    padNames.Add("VREF");
                    break;
                // 16 pads: the AD5675 set reduced to VOUT0 to VOUT3.
                case "AD5696R":
                    padNames.Add("A0");
                    padNames.Add("A1");
                    padNames.Add("GAIN");
                    padNames.Add("GND");
                    padNames.Add("LDAC");
                    padNames.Add("RESET");
                    padNames.Add("RSTSEL");
                    padNames.Add("SCL");
                    padNames.Add("SDA");
                    padNames.Add("VDD");
                    padNames.Add("VLOGIC");
                    padNames.Add("VOUT0");
                    padNames.Add("VOUT1");
                    padNames.Add("VOUT2");
                    padNames.Add("VOUT3");
                    padNames.Add("VREF");
                    break;
                // 27 pads with sixteen outputs. SCLK, SDIN, SDO and SYNC come first instead of in
                // alphabetical order, and RSTSEL is absent.
                case "AD5677R":
                    padNames.Add("SCLK"); 
                    padNames.Add("SDIN"); 
                    padNames.Add("SDO"); 
                    padNames.Add("SYNC"); 
                    padNames.Add("GAIN"); 
                    padNames.Add("GND"); 
                    padNames.Add("LDAC"); 
                    padNames.Add("RESET"); 
                    padNames.Add("VDD"); 
                    padNames.Add("VLOGIC"); 
                    padNames.Add("VOUT0"); 
                    padNames.Add("VOUT1"); 
                    padNames.Add("VOUT2"); 
                    padNames.Add("VOUT3"); 
                    padNames.Add("VOUT4"); 
                    padNames.Add("VOUT5"); 
                    padNames.Add("VOUT6"); 
                    padNames.Add("VOUT7"); 
                    // VOUT numbering goes past 7 only in this case and the AD5679R case.
                    padNames.Add("VOUT8"); 
                    padNames.Add("VOUT9"); 
                    padNames.Add("VOUT10"); 
                    padNames.Add("VOUT11"); 
                    padNames.Add("VOUT12"); 
                    padNames.Add("VOUT13"); 
                    padNames.Add("VOUT14"); 
                    padNames.Add("VOUT15"); 
                    padNames.Add("VREF");
                    break;
                // The same 27 pads, in the same order, as the AD5677R case.
                case "AD5679R":
                    padNames.Add("SCLK"); 
                    padNames.Add("SDIN"); 
                    padNames.Add("SDO"); 
                    padNames.Add("SYNC"); 
                    padNames.Add("GAIN"); 
                    padNames.Add("GND"); 
                    padNames.Add("LDAC"); 
                    padNames.Add("RESET"); 
                    padNames.Add("VDD"); 
                    padNames.Add("VLOGIC"); 
                    padNames.Add("VOUT0"); 
                    padNames.Add("VOUT1"); 
                    padNames.Add("VOUT2"); 
                    padNames.Add("VOUT3"); 
                    padNames.Add("VOUT4"); 
                    padNames.Add("VOUT5"); 
                    padNames.Add("VOUT6"); 
                    padNames.Add("VOUT7"); 
                    padNames.Add("VOUT8"); 
                    padNames.Add("VOUT9"); 
                    padNames.Add("VOUT10"); 
                    padNames.Add("VOUT11"); 
                    padNames.Add("VOUT12"); 
                    padNames.Add("VOUT13"); 
                    padNames.Add("VOUT14"); 
                    padNames.Add("VOUT15"); 
                    padNames.Add("VREF");
                    break;

            }
        }
    } 
}
