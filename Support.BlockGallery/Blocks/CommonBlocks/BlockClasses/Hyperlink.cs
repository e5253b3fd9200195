using AnalogDevices.Csa;
using Support.BlockGallery.Blocks.BaseBlocks;
using Support.BlockGallery.PropertyEditors;
using System;
using System.Xml.Linq;

namespace Support.BlockGallery.Blocks.CommonBlocks.BlockClasses
{
    /// <summary>
    /// Hyperlink navigation block
    /// </summary>
    public class Hyperlink : UserDefinedBlock
    {
        private string hyperlinkUri;
        private string displayUri;

        /// <summary>
        /// Controls the rendered appearance of the properties block
        /// </summary>
        public override Type PropertiesEditorType => typeof(HyperlinkBlockPropertyEditor);

        /// <summary>
        /// Gets or sets the URI of the desired navigation endpoint
        /// </summary>
        public string HyperlinkUri
        {
            get => this.hyperlinkUri;
            set => this.SetPropertyValue(ref this.hyperlinkUri, value, nameof(HyperlinkUri));
        }

        /// <summary>
        /// Gets or sets the display URI for this block
        /// </summary>
        public string DisplayUri
        {
            // An unset or empty display URI shows the hyperlink URI instead, so a blank display
            // text falls back to the link target.
            get => string.IsNullOrEmpty(this.displayUri) ? this.HyperlinkUri : this.displayUri;
            set => this.SetPropertyValue(ref this.displayUri, value, nameof(DisplayUri));
        }

        /// <summary>
        /// Serialises the entire block
        /// </summary>
        /// <param name="info">The XML representation of the block</param>
        protected override void SerializeBlockInformation(XElement info)
        {
            base.SerializeBlockInformation(info);

            info.AddAttribute(nameof(this.HyperlinkUri), this.HyperlinkUri);
            // This writes the getter's value, so an unset display URI is stored as a copy of the
            // hyperlink URI and keeps that text after reloading, even if the hyperlink URI changes
            // later.
            info.AddAttribute(nameof(this.DisplayUri), this.DisplayUri);
        }

        /// <summary>
        /// Deserialises the entire block
        /// </summary>
        /// <param name="info">The XML representation of the block</param>
        protected override void DeserializeBlockInformation(XElement info)
        {
            base.DeserializeBlockInformation(info);

            // A block saved without these attributes gets the default target shown here and an
            // empty display URI, which then falls back to that target.
            this.HyperlinkUri = info.AttributeValue(nameof(this.HyperlinkUri), "https://www.vendor.example");
            this.DisplayUri = info.AttributeValue(nameof(this.DisplayUri), string.Empty);
        }
    }
}
