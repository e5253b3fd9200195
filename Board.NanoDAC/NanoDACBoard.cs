/*
 * Sets up an evaluation board for a family of DAC chips. The constructor fetches parameter and
 * binding helpers from PluginSupport. The InitializeParameters override adds a boolean
 * "IsInitialized" parameter and refreshes bindings. The ApplyChipOverrides override adds a
 * drop-down "Component Selector" parameter and maps board GPIO lines to chip pins. Both the
 * selector value and the pin mapping are picked from Info.Name once the name is lowercased and has
 * its prefix and suffix text removed. Each pin mapping goes to either the "shield" connector or
 * "sdp-con*", depending on a second check of the same name.
 */
using AnalogDevices.Csa.Classes;
using AnalogDevices.Csa.Evaluation.Boards;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Devices.Parameters;
using AnalogDevices.Csa.PluginSupport;
using AnalogDevices.Csa.UI;
using AnalogDevices.Csa.Validation;

namespace Board.NanoDAC
{
    public class NanoDACBoard : BoardBase
    {
        private BindingSupport bindingSupport;
        private VirtualParameterSupport parameterSupport;
        /// <summary>
        /// Both helpers are obtained once, for this board instance, and kept in fields.
        /// parameterSupport is what later creates the "IsInitialized" parameter.
        /// </summary>
        public NanoDACBoard(IChipFactory chipFactory) : base(chipFactory)
        {
            bindingSupport = PluginSupport.GetBindingSupport(this);
            parameterSupport = PluginSupport.GetParameterSupport(this);
        }
        protected override void InitializeParameters()
        {
            CreateInitializationParameter();
            // Runs after the parameter is created, so the refresh includes it.
            InternalParameterBindings.RefreshBindings();
        }
        private void CreateInitializationParameter()
        {
            // Adds a boolean parameter named "IsInitialized" whose starting value is false.
            parameterSupport.CreateBooleanParameter("IsInitialized", false);
        }
        public void CreateNanoDACPorts(string gpioName, string pinName)
        {
            // The connector is chosen from the board name with "eval-ad" removed. For example,
            // "EVAL-AD5675ARDZ" becomes "5675ardz", which contains "a", so the shield is used.
            // "EVAL-AD5675RSDZ" becomes "5675rsdz", which has no "a", so "sdp-con*" is used. Any
            // "a" left anywhere after the removal selects the shield.
            if (Info.Name.ToLower().Replace("eval-ad", "").Contains("a"))
            {
                // Each call adds one mapping under "NanoDACPorts" holding a single [gpio, pin]
                // pair. The return keeps the "sdp-con*" mapping from also being added.
                AddPortMapping("shield", "NanoDACPorts", new string[][] { new string[] { gpioName, pinName } });
                return;
            }
            AddPortMapping("sdp-con*", "NanoDACPorts", new string[][] { new string[] { gpioName, pinName } });
        }
        /// <summary>
        /// Limits the selector to the ten listed values, 0 through 9. The numbers set on
        /// componentSelector.Data below must be among these values.
        /// </summary>
        private static IValidator<int> componentSelectorValidator = new VirtualEnumerationValidator<int>(new EnumerationElement<int>[]
{
new EnumerationElement<int>("AD5675(R)", 0),
new EnumerationElement<int>("AD5676(R)", 1),
new EnumerationElement<int>("AD5683R/AD5693R", 2),
new EnumerationElement<int>("AD5686R/AD5696R", 3),
new EnumerationElement<int>("AD5677R/AD5679R", 4),
new EnumerationElement<int>("AD5676RARDZ", 5),
new EnumerationElement<int>("AD5675ARDZ/AD5675RARDZ", 6),
new EnumerationElement<int>("AD5676ARDZ/AD5676R2ARDZ", 7),
new EnumerationElement<int>("AD5683RARDZ/AD5693RARDZ", 8),
new EnumerationElement<int>("AD5686RARDZ/AD5696RARDZ", 9),
});
        protected override void ApplyChipOverrides()
        {
            CreateComponentVisibilityBinders();
        }

        private void CreateComponentVisibilityBinders()
        {
            // Defaults to 0 and is shown as a drop-down. The switch below overwrites the value
            // only when the board name matches a case.
            VirtualParameter<int> componentSelector = new VirtualParameter<int>(
                "Component Selector",
                "component_selector",
                0,
                componentSelectorValidator,
                Widgets.DropDown);

            InternalParameters.Add(componentSelector);

            // Normalizes the name before matching. For example, "EVAL-AD5683RSDZ" becomes
            // "ad5683r", and "EVAL-AD5683RARDZ" becomes "ad5683rardz" and then "ad5683ra" once
            // "rdz" is removed. A name that matches no case keeps the selector at 0 and gets no
            // port mappings.
            switch (Info.Name.ToLower().Replace("eval-", "").Replace("sdz", "").Replace("rdz", ""))
            {
                // Uses the same selector value, 0, as the "ad5675" and "ad5675r" cases, but with a
                // different pin order and no A0/A1 lines.
                case "ad5674r":
                    componentSelector.Data = 0;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5675":
                    componentSelector.Data = 0;
                    CreateNanoDACPorts("GPIO 0", "LDAC");
                    CreateNanoDACPorts("GPIO 1", "RESET");
                    CreateNanoDACPorts("GPIO 2", "GAIN");
                    CreateNanoDACPorts("GPIO 3", "A0");
                    CreateNanoDACPorts("GPIO 4", "A1");
                    break;
                // Names that end in "a" after normalization use selector values 5 to 9 and map at
                // most GAIN, LDAC and RESET.
                case "ad5675a":
                    componentSelector.Data = 6;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5675r":
                    componentSelector.Data = 0;
                    CreateNanoDACPorts("GPIO 0", "LDAC");
                    CreateNanoDACPorts("GPIO 1", "RESET");
                    CreateNanoDACPorts("GPIO 2", "GAIN");
                    CreateNanoDACPorts("GPIO 3", "A0");
                    CreateNanoDACPorts("GPIO 4", "A1");
                    break;
                case "ad5675ra":
                    componentSelector.Data = 6;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5676a":
                    componentSelector.Data = 7;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5676":
                    componentSelector.Data = 1;
                    CreateNanoDACPorts("GPIO 0", "LDAC");
                    CreateNanoDACPorts("GPIO 1", "RESET");
                    CreateNanoDACPorts("GPIO 2", "GAIN");
                    break;
                case "ad5676r":
                    // A full name longer than 15 characters takes value 5 and breaks out before
                    // any port is mapped. "EVAL-AD5676RSDZ" is exactly 15 characters, so it takes
                    // value 1 and gets the three mappings below.
                    if (Info.Name.Length > 15)
                    {
                        componentSelector.Data = 5;
                        break;
                    }
                    else
                    {
                        componentSelector.Data = 1;
                    }
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5676r2a":
                    componentSelector.Data = 7;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                // Sets selector value 5 and adds no port mappings, the same result as the
                // long-name branch of "ad5676r".
                case "ad5676ra":
                    componentSelector.Data = 5;
                    break;
                case "ad5683r":
                    componentSelector.Data = 2;
                    CreateNanoDACPorts("GPIO 0", "LDAC");
                    CreateNanoDACPorts("GPIO 1", "RESET");
                    break;
                case "ad5683ra":
                    componentSelector.Data = 8;
                    // Mapping starts at GPIO 1, so GPIO 0 is left unmapped for this board. The
                    // "ad5693ra" case below does the same.
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5693r":
                    componentSelector.Data = 2;
                    CreateNanoDACPorts("GPIO 0", "LDAC");
                    CreateNanoDACPorts("GPIO 1", "RESET");
                    break;
                case "ad5693ra":
                    componentSelector.Data = 8;
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5686r":
                    componentSelector.Data = 3;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    // RSTSEL is mapped only for "ad5686r" and "ad5696r", both on GPIO 1.
                    CreateNanoDACPorts("GPIO 1", "RSTSEL");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    CreateNanoDACPorts("GPIO 3", "LDAC");
                    break;
                case "ad5686ra":
                    componentSelector.Data = 9;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5696r":
                    componentSelector.Data = 3;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "RSTSEL");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    CreateNanoDACPorts("GPIO 3", "LDAC");
                    // A0 and A1 on GPIO 4 and GPIO 5 are what set "ad5696r" apart from "ad5686r",
                    // which otherwise has the same mapping.
                    CreateNanoDACPorts("GPIO 4", "A0");
                    CreateNanoDACPorts("GPIO 5", "A1");
                    break;
                case "ad5696ra":
                    componentSelector.Data = 9;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                case "ad5677r":
                    componentSelector.Data = 4;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
                // Has the same selector value and mapping as "ad5677r".
                case "ad5679r":
                    componentSelector.Data = 4;
                    CreateNanoDACPorts("GPIO 0", "GAIN");
                    CreateNanoDACPorts("GPIO 1", "LDAC");
                    CreateNanoDACPorts("GPIO 2", "RESET");
                    break;
            }
        }
    }
}
