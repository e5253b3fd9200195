using Support.BlockGallery.Blocks.BaseBlocks;
using Support.BlockGallery.PropertyEditors;
using System;

namespace Support.BlockGallery.Blocks.CommonBlocks.BlockClasses
{
    /// <summary>
    /// Multiplexing block
    /// </summary>
    public class Mux : UserDefinedBlock
    {
        /// <summary>
        /// Controls the rendered appearance of the properties block
        /// </summary>
        public override Type PropertiesEditorType => typeof(UserDefinedBlockPropertyEditor);
    }
}
