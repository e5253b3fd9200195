using Support.BlockGallery.Blocks.BaseBlocks;
using Support.BlockGallery.PropertyEditors;
using System;

namespace Support.BlockGallery.Blocks.CommonBlocks.BlockClasses
{
    /// <summary>
    /// Simple text block
    /// </summary>
    public class SimpleLabelBlock : UserDefinedBlock
    {
        /// <summary>
        /// Default-initialises a new instance of the <see cref="SimpleLabelBlock"/> class
        /// </summary>
        public SimpleLabelBlock()
            : base()
        {
            // These defaults are set after the base constructor runs, so they replace any label
            // and font size the base assigns.
            this.Label = "Text";
            this.LabelFontSize = 14;
        }

        /// <summary>
        /// Controls the rendered appearance of the properties block
        /// </summary>
        public override Type PropertiesEditorType => typeof(LabelEditor);
    }
}
