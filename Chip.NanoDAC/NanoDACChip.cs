/*
 * Models a DAC evaluation chip by reading its SPACE XML file and exposing its UI state as virtual
 * parameters. The constructor takes GenericID from the type name and sets up the shift register
 * layout and the command enumeration. SetupChip then runs in a fixed order: read pad visibility
 * and the Parameter nodes, set the channel panes, choose an SPI or I2C register controller from
 * Protocol, and create the parameters. The show flags and pane settings are plain fields whose
 * values are copied into parameters when those are created, so they must be final before that
 * point. Pane visibility follows one selector parameter through a binding per pane.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using AnalogDevices.Csa;
using AnalogDevices.Csa.Classes;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Chips.Standard;
using AnalogDevices.Csa.Evaluation.Control;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.Evaluation.Devices.Parameters.Converters;
using AnalogDevices.Csa.Evaluation.Devices.Transactions;
using AnalogDevices.Csa.Evaluation.MemoryMap;
using AnalogDevices.Csa.Evaluation.Wizard;
using AnalogDevices.Csa.Exceptions;
using AnalogDevices.Csa.Objects;
using AnalogDevices.Csa.Transactions;
using AnalogDevices.Csa.UI;
using AnalogDevices.Csa.Validation;
using AnalogDevices.Csa.Evaluation;

namespace Chip.NanoDAC
{
	/// <summary>
	/// Relies on the inherited MemoryMap, InternalParameters, InternalParameterBindings, Wizards
	/// and Name.
	/// </summary>
	public class NanoDACChip : StandardMemoryChip
	{
		/// <summary>
		/// Overwritten by SetupChannelsUI and by the NanoDAC branch of SetupChip before it is
		/// published as the "MultiPanelimit" parameter.
		/// </summary>
		public int MultiPanelimit = 2;
		/// <summary>
		/// Empty until the SPACE file supplies it; any value other than "SPI" (any case), including
		/// empty, selects the I2C register controller.
		/// </summary>
		public string Protocol = "";
		/// <summary>
		/// Starts as the type name without "Chip", which also picks which SPACE file is loaded; a
		/// "Generic" parameter can replace it afterwards.
		/// </summary>
		public string GenericID = "";
		public InputShiftRegister myInputShiftRegister = new InputShiftRegister();
		//// Definitions of each of the blocks in the UI
		public bool showInternalReferenceBlock = false;
		public bool showSoftwareGainBlock = false;
		//Define control options
		public bool ChannelAddressMask = false;
		public bool SoftwareLdacBitmask = false;
		// Controls that aren't in the SPACE file, and therefore shouldn't be turned off via configuration
		public bool ShowMultiPane = false;

		/// <summary>
		/// Some definitions share a command byte: PowerMode and ControlRegister both use 0x04, and
		/// the two internal reference definitions both use 0x07.
		/// </summary>
		public CommandDefinitions WriteToInputRegister = new CommandDefinitions("Write to Input Register", 0x01);
		public CommandDefinitions SoftwareLdac = new CommandDefinitions("Software_LDAC", 0x02);
		public CommandDefinitions WriteToAndUpdateDacRegister = new CommandDefinitions("Write to and update DAC Register", 0x03);
		public CommandDefinitions PowerMode = new CommandDefinitions("Power Mode", 0x04);
		public CommandDefinitions ControlRegister = new CommandDefinitions("Control Register", 0x04);
		public CommandDefinitions HardwareLdacMask = new CommandDefinitions("Hardware LDAC Mask", 0x05);
		public CommandDefinitions SoftwareReset = new CommandDefinitions("Software_Reset", 0x06);
		public CommandDefinitions InternalReferenceSetup = new CommandDefinitions("Internal Reference setup", 0x07);
		public CommandDefinitions InternalReferenceAndGainSetup = new CommandDefinitions("Internal Reference and Gain setup", 0x07);
		public CommandDefinitions DaisyChainSetup = new CommandDefinitions("Daisy Chain setup", 0x08);
		public CommandDefinitions ReadbackSetup = new CommandDefinitions("Readback setup", 0x09);

		// Definitions of resolution and channels, which are set based on the specific chip
		public int Resolution = 0;
		public int Channels = 0;

		// Definition of visible pads based on the SPACE file
		public bool showSclk = false;
		public bool showSync = false;
		public bool showSdin = false;
		public bool showSdo = false;
		public bool showLdac = false;
		public bool showReset = false;
		public bool showScl = false;
		public bool showSda = false;
		public bool showA0 = false;
		public bool showA1 = false;
		public bool showRstsel = false;
		public bool showGain = false;
		public bool showVlogic = false;
		public bool showVdd = false;
		public bool showVref = false;
		public bool showGnd = false;
		public bool showVout0 = false;
		public bool showVout1 = false;
		public bool showVout2 = false;
		public bool showVout3 = false;
		public bool showVout4 = false;
		public bool showVout5 = false;
		public bool showVout6 = false;
		public bool showVout7 = false;

		// DeviceParameters
		public VirtualParameter<Int32> OutputGainIndicator;
		public VirtualParameter<Int32> updateMode;
		public VirtualParameter<Int32> OutputGainIndex;
		/// <summary>
		/// Both arrays hold MaxChannels (16) entries whatever the chip's Channels count, and
		/// SetupChip fills every slot.
		/// </summary>
		public VirtualParameter<Int32>[] DacRegisters = new VirtualParameter<int>[NanoDACConstants.MaxChannels];
		public VirtualParameter<Boolean>[] LdacIdentifiers = new VirtualParameter<Boolean>[NanoDACConstants.MaxChannels];
		public List<VirtualParameter<Int32>> dacValues = new List<VirtualParameter<int>>();

		/// <summary>
		/// Offers only two choices, each valued by its command byte: 0x01 (write input register)
		/// and 0x03 (write and update DAC register).
		/// </summary>
		public VirtualEnumerationValidator<Int32> CommandsValidator;

		/// <summary>
		/// Set in SetupChip and refreshed whenever the gain selector binding runs.
		/// </summary>
		private Wizard configWizard;

		public NanoDACChip()
		{
			// Unless ToString is overridden, it returns the full type name, so token 2 is the
			// class name.
			var tokens = this.ToString().Split(new char[] { '.' });
			GenericID = tokens[2].Replace("Chip", ""); //Get the name "NanoDAC" out of the string "Chip.NanoDAC.NanoDACChip"

			//Setup the input shift register
			myInputShiftRegister.CommandWord = new InputShiftRegisterField(8, 15);
			myInputShiftRegister.DataWord = new InputShiftRegisterField(16, 0);
			myInputShiftRegister.AddressWidth = 8;
			myInputShiftRegister.DataWidth = 16;

			// Create control settings
			CommandsValidator = new VirtualEnumerationValidator<Int32>(new[] {
				new EnumerationElement<Int32>(WriteToInputRegister.description, WriteToInputRegister.commandByte),
				new EnumerationElement<Int32>(WriteToAndUpdateDacRegister.description, WriteToAndUpdateDacRegister.commandByte)
			});
		}
		private void InitRegisterController()
		{
			// The comparison ignores case, so "spi" or "Spi" also selects SPI.
			if (Protocol.Equals("SPI", StringComparison.InvariantCultureIgnoreCase))
				MemoryMap.InitializeRegisterController(new NanoDAC_SPI_RegisterController(this));
			else
				MemoryMap.InitializeRegisterController(new NanoDAC_I2C_RegisterController(this));
		}

		/// <summary>
		/// Must run before the parameters are used. Each step reads fields set by the step before
		/// it: Channels from the SPACE file drives SetupChannelsUI, Protocol drives
		/// InitRegisterController, and the flags are copied into parameters last.
		/// </summary>
		public void SetupChip()
		{
			//Initialize My Device variables from the SPACE file: 
			//Which categories of variables to show etc.
			try
			{
				ParseFromSpaceFile();
			}
			catch(Exception ex)
			{
				throw (ex);
			}

			// Needs Channels from ParseFromSpaceFile. It also sets the Vout flags and pane
			// settings that are copied below.
			SetupChannelsUI();

			//Initialize the Register Controller
			InitRegisterController();

			//Create Device Parameters that need to be derived at runtime: 
			//GainSelector, which is the control used to set gain (this is virtual because it's combined
			//with the data entry used for setting up the initial configuration wizard).
			var gainSelectorValidator = new VirtualEnumerationValidator<Int32>(new[] {
				new EnumerationElement<Int32>("Low: Gain = 1", 0),
				new EnumerationElement<Int32>("High: Gain = 2", 1)
			});

			//If it's actually NanoDAC, set channles to 8 and set variable to display 4 VOUT selectors 
			if (GenericID.Equals("NanoDAC"))
			{
				// SetupChannelsUI has already run, so this override changes only the pane settings
				// captured below. It does not change the Vout flags or the group selector set in
				// that switch.
				Channels = 8;

				MultiPanelimit = 4;
				ShowMultiPane = true;
			}


			// Default 0 selects the "Low: Gain = 1" element of the enumeration.
			OutputGainIndex = new VirtualParameter<Int32>
			(
				"GainSelector",
				"GainSelector",
				0,
				gainSelectorValidator,
			 	Widgets.Enumeration
			);

			InternalParameters.Add(OutputGainIndex);

			updateMode = new VirtualParameter<Int32>
			(
				"Commands",
				"Commands",
				0,
				CommandsValidator,
				Widgets.Enumeration
			);

			InternalParameters.Add(updateMode);

			//Add Device Parameters for each UI pad we'd like to show
			InternalParameters.Add(new VirtualParameter<Boolean>("showSclk", "showSclk", showSclk));
			// Each flag's current bool value is copied into its parameter, so a later change to
			// the field does not reach the parameter.
			InternalParameters.Add(new VirtualParameter<Boolean>("showScl", "showScl", showScl));
			InternalParameters.Add(new VirtualParameter<Boolean>("showSync", "showSync", showSync));
			InternalParameters.Add(new VirtualParameter<Boolean>("showSda", "showSda", showSda));
			InternalParameters.Add(new VirtualParameter<Boolean>("showSdin", "showSdin", showSdin));
			InternalParameters.Add(new VirtualParameter<Boolean>("showA1", "showA1", showA1));
			InternalParameters.Add(new VirtualParameter<Boolean>("showSdo", "showSdo", showSdo));
			InternalParameters.Add(new VirtualParameter<Boolean>("showA0", "showA0", showA0));
			InternalParameters.Add(new VirtualParameter<Boolean>("showLdac", "showLdac", showLdac));
			InternalParameters.Add(new VirtualParameter<Boolean>("showReset", "showReset", showReset));
			InternalParameters.Add(new VirtualParameter<Boolean>("showRstsel", "showRstsel", showRstsel));
			InternalParameters.Add(new VirtualParameter<Boolean>("showGain", "showGain", showGain));
			InternalParameters.Add(new VirtualParameter<Boolean>("showGnd", "showGnd", showGnd));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVdd", "showVdd", showVdd));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVref", "showVref", showVref));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVlogic", "showVlogic", showVlogic));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout0", "showVout0", showVout0));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout1", "showVout1", showVout1));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout2", "showVout2", showVout2));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout3", "showVout3", showVout3));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout4", "showVout4", showVout4));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout5", "showVout5", showVout5));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout6", "showVout6", showVout6));
			InternalParameters.Add(new VirtualParameter<Boolean>("showVout7", "showVout7", showVout7));



			//Add Device Parameters which are for indicating which Multipanes to show in the UI
			InternalParameters.Add(new VirtualParameter<Boolean>("ShowMultiPane", "ShowMultiPane", ShowMultiPane));
			// Captured after the SetupChannelsUI switch and the NanoDAC override, so it holds
			// whichever ran last.
			InternalParameters.Add(new VirtualParameter<Int32>("MultiPanelimit", "MultiPanelimit", MultiPanelimit));

			//Add device parameter which is used to inform the Wizard of the current gain setting
			OutputGainIndicator = new VirtualParameter<Int32>("OutputGainIndicator", "OutputGainIndicator", 1);   //Default to 2, or High Gain mode
			// Value 1 is the index of the "High: Gain = 2" element in the gain selector
			// enumeration.
			InternalParameters.Add(OutputGainIndicator);

			//Add device parameter used for the internal reference block
			InternalParameters.Add(new VirtualParameter<Boolean>("showInternalReferenceBlock","showInternalReferenceBlock", showInternalReferenceBlock));

			// Creates "Dac0" to "Dac15", all starting at 0.
			for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
			{
				DacRegisters[i] = new VirtualParameter<Int32>("Dac" + i.ToString(), "Dac" + i.ToString(), 0);
				InternalParameters.Add(DacRegisters[i]);
			}

			// Creates "Load DAC0" to "Load DAC15", all cleared.
			for (int i = 0; i < NanoDACConstants.MaxChannels; i++)
			{
				LdacIdentifiers[i] = new VirtualParameter<bool>("Load DAC" + i.ToString(), "Load DAC" + i.ToString(), false);
				InternalParameters.Add(LdacIdentifiers[i]);
			}


			// First throws InvalidOperationException if no wizard id matches, which aborts
			// SetupChip.
			configWizard = Wizards.First(wiz => wiz.Id.Contains("Initial_Config", true));

			// The parameter is bound to itself. The converter ignores its arguments and only
			// refreshes the initial-config wizard view models, which ties that refresh to the gain
			// selector.
			InternalParameterBindings.CreateBinding(
				OutputGainIndex,
				OutputGainIndex,
				new ActionConverter((s, t) =>
				{
					configWizard.UpdateWizardViewModels();
				}
				));
		}

		///<summary>Setup UI for Application Panel</summary>
		private void SetupChannelsUI()
		{
			//To match the name's used to reference the controller block
			var groupNames = new List<string>
			{
                //8 Channel
                "Channels 0-3",
				"Channels 4-7",
                //16 Channel
                "Channels 8-11",
				"Channels 12-15",
                //1 Channel
                "Single",
                //2 Channel
				"Dual",
            }; 

			// The selector's values are the list positions: 0 "Channels 0-3", 1 "Channels 4-7", 2
			// "Channels 8-11", 3 "Channels 12-15", 4 "Single", 5 "Dual". The switch below depends
			// on this order.
			string groupSelectorName = "MultiPanes";

			var groupSelectorValidator = new VirtualEnumerationValidator<Int32>(groupNames.Select((gn, i) => new EnumerationElement<Int32>(gn, i)));

			// Chips whose name contains either part number start on "Single" (4). All other chips
			// start on "Channels 0-3" (0).
			int defaultIndex = (this.Name.Contains("AD5683R") || this.Name.Contains("AD5693R")) ? 4 : 0;

			var groupSlector = new VirtualParameter<Int32>(groupSelectorName, groupSelectorName, defaultIndex, groupSelectorValidator);

			InternalParameters.Add(groupSlector);

			// Adds one visibility parameter per group, named exactly as the group, plus a binding
			// that keeps it in step with the selector.
			for (int i = 0; i < groupNames.Count(); i++)
			{
				// The for-loop variable is shared by every iteration, so without this copy every
				// lambda would see i after the loop ends (6).
				var closureI = i;

				var groupVisibilityParamter = new VirtualParameter<Boolean>(groupNames[i], groupNames[i], false);

				InternalParameters.Add(groupVisibilityParamter);

				// The throwaway first parameter fills the binding's required argument. Only
				// groupSlector and the converter matter here.
				InternalParameterBindings.CreateBinding(
					new VirtualParameter<Int32>("fake_" + groupSelectorName, "fake_" + groupSelectorName, 0), //Doesn't matter what it is
					  groupSlector,
				new ActionConverter((sourceParameters, targetParameters) =>
				{
					// Since each group compares against its own index, at most one visibility
					// parameter is true at a time. For example, selector 5 shows only "Dual".
					if (groupSlector.Data == closureI)
						groupVisibilityParamter.Data = true;
					else
						groupVisibilityParamter.Data = false;

				}));

			}

			// Channels 0 (no "Channels" node) or any other count falls to default. In that case
			// the selector keeps defaultIndex and no Vout flag is forced on.
			switch (Channels)
			{
				// A single channel uses pane 4 "Single" with multi-pane off.
				case 1:
					MultiPanelimit = 6;
					ShowMultiPane = false;
					groupSlector.Data = 4;
					showVout0 = true;
					break;

				// Two channels use pane 5 "Dual".
				case 2:
					MultiPanelimit = 6;
					ShowMultiPane = false;
					groupSlector.Data = 5;
					showVout0 = true;
					showVout1 = true;
					break;

				// Four channels use the first group pane "Channels 0-3" with multi-pane off.
				case 4:
					MultiPanelimit = 6;
					ShowMultiPane = false;
					groupSlector.Data = 0;
					showVout0 = true;
					showVout1 = true;
					showVout2 = true;
					showVout3 = true;
					break;

				// Eight channels turn on multi-pane across two group panes, 0-3 and 4-7.
				case 8:
					MultiPanelimit = 2;
					ShowMultiPane = true;
					groupSlector.Data = 0;
					showVout0 = true;
					showVout1 = true;
					showVout2 = true;
					showVout3 = true;
					showVout4 = true;
					showVout5 = true;
					showVout6 = true;
					showVout7 = true;
					break;

				// Sixteen channels allow four group panes. Only Vout0 to Vout7 exist as flags, so
				// these are the ones set.
				case 16:
					MultiPanelimit = 4;
					ShowMultiPane = true;
					groupSlector.Data = 0;
					showVout0 = true;
					showVout1 = true;
					showVout2 = true;
					showVout3 = true;
					showVout4 = true;
					showVout5 = true;
					showVout6 = true;
					showVout7 = true;
					break;

				// Only the multi-pane flag changes. The limit and Vout flags keep their earlier
				// values.
				default:
					ShowMultiPane = true;
					break;

			}
		}

		#region SPACE File operations
		///<summary>Parses parameters from Space file and assigns them to Chip Parameters.</summary>
		private void ParseFromSpaceFile()
		{
			// Both calls use GenericID as the constructor set it, because the "Generic" parameter
			// is read only later, in SetupParameters.
			SetupVisiblePorts();

			XmlNodeList Parameters = FindXmlNodeInSpaceFile("Parameters/Parameter");

			SetupParameters(Parameters);
		}
		/// <summary>Parse given xml nodes for parameters</summary>
		private int SetupParameters(XmlNodeList myParameters)
		{
			string name;
			string value;

			// Parameters not named below are skipped. A repeated name overwrites the earlier
			// value.
			foreach (XmlNode node in myParameters)
			{
				// The name is the text of the node's first child element, so an empty or
				// element-free node throws here.
				name = node.FirstChild.FirstChild.Value;

				if (name.Equals("Generic"))
				{
					value = node["DefaultValue"].InnerText;
					// When the type name already gives "NanoDAC", that ID wins over the file's
					// Generic value.
					if (!GenericID.Equals("NanoDAC"))
						GenericID = node["DefaultValue"].InnerText;
					continue;
				}

				if (name.Equals("Channels"))
				{
                    value = node["DefaultValue"].InnerText;
					// Takes the first run of digits, for example "16 Channels" gives 16. If there
					// are no digits the match is empty and int.Parse throws FormatException.
					Channels = int.Parse(Regex.Match(value, @"\d+").Value);
					continue;
				}

				if (name.Equals("Resolution"))
				{
                    value = node["DefaultValue"].InnerText;
					Resolution = int.Parse(Regex.Match(value, @"\d+").Value);
					continue;
				}

				if (name.Equals("Protocol"))
				{
					Protocol = node["DefaultValue"].InnerText;
                   continue;
				}

				if (name.Equals("Internal_Reference_Block"))
				{
                    value = node["DefaultValue"].InnerText;
					// Boolean.Parse accepts only "true" or "false" after lowercasing, so any other
					// text throws FormatException and stops SetupChip.
					showInternalReferenceBlock = Boolean.Parse(value.ToLower());
					continue;
				}

				if (name.Equals("Software_Gain"))
				{
                    value = node["DefaultValue"].InnerText;
					showSoftwareGainBlock = Boolean.Parse(value.ToLower());
					continue;
				}
				if (name.Equals("Channel_Address_Mask"))
				{
                    value = node["DefaultValue"].InnerText;
					ChannelAddressMask = Boolean.Parse(value.ToLower());
					continue;
				}
				if (name.Equals("Software_LDAC_Bitmask"))
				{
                    value = node["DefaultValue"].InnerText;
					SoftwareLdacBitmask = Boolean.Parse(value.ToLower());
					continue;
				}
			}

			// Returns 0 in every case.
			return 0;
		}

		/// <summary>Sets up UI parameters to show</summary>
		private void SetupVisiblePorts()
		{
			// Each pad name in this list turns on its matching show flag.
			PortVisibilitySetter pvs = new PortVisibilitySetter(GenericID);
			IEnumerable<String> padsList = pvs.GetPadList();
			foreach (String str in padsList)
			{
				// Matching is exact and case-sensitive. Flags are only ever set, never cleared,
				// and unknown pad names are ignored.
				if (str.Equals("SCLK")) showSclk = true;
				else if (str.Equals("SCL")) showScl = true;
				else if (str.Equals("SYNC")) showSync = true;
				else if (str.Equals("SDA")) showSda = true;
				else if (str.Equals("SDIN")) showSdin = true;
				else if (str.Equals("A1")) showA1 = true;
				else if (str.Equals("SDO")) showSdo = true;
				else if (str.Equals("A0")) showA0 = true;
				else if (str.Equals("LDAC")) showLdac = true;
				else if (str.Equals("RESET")) showReset = true;
				else if (str.Equals("RSTSEL")) showRstsel = true;
				else if (str.Equals("GAIN")) showGain = true;
				else if (str.Equals("GND")) showGnd = true;
				else if (str.Equals("VDD")) showVdd = true;
				else if (str.Equals("VREF")) showVref = true;
				else if (str.Equals("VLOGIC")) showVlogic = true;
				else if (str.Equals("VOUT0")) showVout0 = true;
				else if (str.Equals("VOUT1")) showVout1 = true;
				else if (str.Equals("VOUT2")) showVout2 = true;
				else if (str.Equals("VOUT3")) showVout3 = true;
				else if (str.Equals("VOUT4")) showVout4 = true;
				else if (str.Equals("VOUT5")) showVout5 = true;
				else if (str.Equals("VOUT6")) showVout6 = true;
				else if (str.Equals("VOUT7")) showVout7 = true;
			}
		}

		///<summary>Returns XmlNodeList from Space file based on specified chain.</summary>
		private XmlNodeList FindXmlNodeInSpaceFile(string nodeAddress)
		{
			// Looks for "<GenericID>.space" in the chip's plugin folder, then in its "content"
			// subfolder. For example, GenericID "NanoDAC" reads NanoDAC.space.
			XmlDocument xmlDoc = new XmlDocument();

			// Space files are loaded from the plugin directory
			String path = System.IO.Path.Combine(this.GetPluginDir("Chip." + GenericID), GenericID + ".space");

			if (File.Exists(path))
			{
				xmlDoc.Load(path);

			}
			else
			{
				// If this file is also absent, Load throws and SetupChip fails.
				path = System.IO.Path.Combine(this.GetPluginDir("Chip." + GenericID), "content", GenericID + ".space");
				xmlDoc.Load(path);
			}

			// The relative XPath starts at the root element, so only Parameter elements under a
			// top-level Parameters element are returned.
			return xmlDoc.DocumentElement.SelectNodes(nodeAddress);
		}

		#endregion
	}
}
