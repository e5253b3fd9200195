/*
 * Lists the choices for what clicking a block does, each with a Description attribute that holds
 * its display text.
 */
namespace Support.BlockGallery.Enumerations
{
    using System.ComponentModel;

    public enum ClickBehaviourEnum
    {
        [Description("None")]
        None = 0,

        [Description("Enable/Disable Block")]
        EnableDisableBlock = 1,

        [Description("Pop-up Wizard Editor")]
        PopupWizardEditor = 2,

        [Description("Navigate to Sub-Device")]
        SubDevice = 3
    }
}
