using Support.BlockGallery.Enumerations;
using Support.BlockGallery.PropertyEditors;
using AnalogDevices.Csa;
using AnalogDevices.Csa.Evaluation.Devices;
using AnalogDevices.Csa.Evaluation.Devices.Interfaces;
using AnalogDevices.Csa.Evaluation.Enumerations;
using AnalogDevices.Csa.Evaluation.Wizard;
using AnalogDevices.Csa.Transactions;
using AnalogDevices.Csa.UI;
using AnalogDevices.Csa.UI.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Support.BlockGallery.Blocks.BaseBlocks
{
    /// <summary>
    /// A clickable block class that supports a variety of behaviours
    /// </summary>
    public class ClickableBlockBase : Block, IRuntimeClickable, IDrilldownProvider
    {
        private string category;
        private string description;
        /// <summary>
        /// A value below 10, including the 0 of a fresh block, makes DefaultHeight and DefaultWidth
        /// report 50. For example, 8 reports 50 and 10 reports 10.
        /// </summary>
        private double height;
        private double width;
        private ClickBehaviourEnum clickBehaviour;
        /// <summary>
        /// Must be non-null before ClickBehaviour is set, because its setter writes
        /// DrilldownAction. The constructor creates it first.
        /// </summary>
        private DrilldownSpecification drilldown;

        /// <summary>
        /// Default initialises a new instance of the <see cref="ClickableBlockBase"/> class.
        /// </summary>
        public ClickableBlockBase()
            : base()
        {
            //
            // Set up drilldown specification
            //
            this.Drilldown = new DrilldownSpecification(this);
        }

        /// <summary>
        /// Gets the category in which to list this block in the palette
        /// </summary>
        public override string BlockCategory => this.category;

        /// <summary>
        /// Gets a description for this block to appear in the palette
        /// </summary>
        public override string Description => this.description;

        /// <summary>
        /// Gets the default unscaled height for this block
        /// </summary>
        public override double DefaultHeight => this.height >= 10 ? this.height : 50;

        /// <summary>
        /// Gets the default unscaled width for this block
        /// </summary>
        public override double DefaultWidth => this.width >= 10 ? this.width : 50;

        /// <summary>
        /// Controls the rendered appearance of the properties block
        /// </summary>
        public override Type PropertiesEditorType => typeof(CommonBlockPropertiesEditor);

        /// <summary>
        /// Gets or sets the nature of the click event.
        /// </summary>
        public ClickBehaviourEnum ClickBehaviour
        {
            get => this.clickBehaviour;
            // The drilldown action and editor id change before the value is stored and the
            // notification raised, so HasDrilldown already matches the new behaviour when
            // listeners react.
            set
            {
                //
                // If it is selected, modify the drilldown specification
                // to allow for sub device navigation
                //
                if (value == ClickBehaviourEnum.SubDevice)
                {
                    //
                    // This tells the drilldown that we are looking to bind
                    // to a subevice.
                    //
                    this.Drilldown.DrilldownAction = DrilldownActionEnum.SubDevice;

                    //
                    // Select a custom editor (so that no selector dialog pops up)
                    //
                    this.CustomEditorId = Wizard.None.Id;
                }
                else
                {
                    // PopupWizardEditor keeps whatever CustomEditorId is set. Every other
                    // non-SubDevice behaviour resets it to Wizard.None.
                    this.Drilldown.DrilldownAction = DrilldownActionEnum.DoNothing;

                    //
                    // Select a default editor (so that no selector dialog pops up)
                    //
                    if (value != ClickBehaviourEnum.PopupWizardEditor)
                    {
                        this.CustomEditorId = Wizard.None.Id;
                    }
                }

                this.SetPropertyValue(ref this.clickBehaviour, value, nameof(this.ClickBehaviour));
            }
        }

        /// <summary>
        /// Gets the set of supported click behaviours
        /// </summary>
        public IEnumerable<ClickBehaviourEnum> ClickBehaviours => Enum.GetValues(typeof(ClickBehaviourEnum)).OfType<ClickBehaviourEnum>().AsEnumerable();

        /// <summary>
        /// Gets or sets the <see cref="DrilldownSpecification"/> used by this block.
        /// </summary>
        public DrilldownSpecification Drilldown
        {
            get => this.drilldown;
            protected set
            {
                this.drilldown = value;

                // The notification is raised on every assignment, even when the same instance is
                // assigned again.
                this.OnPropertyChanged(nameof(Drilldown));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this block may drill down
        /// </summary>
        public bool HasDrilldown => this.Drilldown.DrilldownAction != DrilldownActionEnum.DoNothing;

        /// <summary>
        /// Serialises block additional information
        /// </summary>
        /// <param name="info">The XML representation of the block</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            base.SerializeBlockInformation(info);

            // Attribute names are the property names that DeserializeBlockInformation reads back.
            // Width and height are saved after the under-10 fallback, so a stored 5 returns as 50.
            info.AddAttribute(nameof(this.BlockCategory), this.BlockCategory);
            info.AddAttribute(nameof(this.Description), this.Description);
            info.AddAttribute(nameof(this.DefaultWidth), this.DefaultWidth.ToString());
            info.AddAttribute(nameof(this.DefaultHeight), this.DefaultHeight.ToString());
            info.AddAttribute(nameof(this.ClickBehaviour), this.ClickBehaviour.ToString());
        }

        /// <summary>
        /// Deserialises block additional information
        /// </summary>
        /// <param name="info">The XML representation of the block</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            base.DeserializeBlockInformation(info);

            // Missing attributes fall back to "Other Blocks", an empty description, 50 by 50, and
            // ClickBehaviourEnum.None.
            this.category = info.AttributeValue(nameof(this.BlockCategory), "Other Blocks");
            this.description = info.AttributeValue(nameof(this.Description), string.Empty);
            this.width = info.AttributeValue(nameof(this.DefaultWidth), 50.0);
            this.height = info.AttributeValue(nameof(this.DefaultHeight), 50.0);
            // Assigned through the property rather than the field, so the setter also reconfigures
            // Drilldown and CustomEditorId.
            this.ClickBehaviour = info.AttributeValue(nameof(this.ClickBehaviour), ClickBehaviourEnum.None);
        }

        /// <summary>
        /// Handler for the run-time editing
        /// </summary>
        /// <param name="isDoubleClick">
        /// Indicates that a double click event triggered the call to this handler
        /// </param>
        public void RuntimeClicked(bool isDoubleClick)
        {
            // IsEnabled is toggled on each click, single or double, and the change is raised
            // explicitly.
            if (this.ClickBehaviour == ClickBehaviourEnum.EnableDisableBlock)
            {
                this.IsEnabled = !this.IsEnabled;

                this.OnPropertyChanged(nameof(Block.IsEnabled));
            }
            else if (this.ClickBehaviour == ClickBehaviourEnum.SubDevice && this.HasDrilldown)
            {
                // Drilldown navigation only happens for SubDevice blocks whose drilldown action is
                // not DoNothing.
                this.HandleDrilldownClick(this, isDoubleClick);
            }
        }

        /// <summary>
        /// Handles the clicks given a target sub device
        /// </summary>
        /// <param name="drilldownBlock">The drilldown activating this call</param>
        /// <param name="isDoubleClick">Indicates that a double click triggered this call</param>
        private void HandleDrilldownClick(IDrilldownProvider drilldownBlock, bool isDoubleClick)
        {
            // Navigation needs runtime editing allowed, the block enabled, a double click and a
            // non-empty SubDeviceName. Single clicks do nothing.
            if (this.AllowRuntimeEditing && this.IsEnabled)
            {
                if (isDoubleClick && !string.IsNullOrEmpty(drilldownBlock.Drilldown.SubDeviceName))
                {
                    var navigateTransaction = TransactionManager.TransactionBroker.Create<NavigateToRelativePathTransaction>();
                    // SubDeviceName is used as a path relative to the current location.
                    navigateTransaction.Path = drilldownBlock.Drilldown.SubDeviceName;

                    //
                    // Execute the transaction (its information will get logged out)
                    //
                    navigateTransaction.Command.Execute(null);
                }
            }
        }
    }
}
