using System;
using Support.BlockGallery.Blocks.BaseBlocks;
using Support.BlockGallery.PropertyEditors;

namespace Support.BlockGallery.Blocks.CommonBlocks.BlockClasses
{
    /// <summary>
    /// ThermoCouple interface block
    /// </summary>
    public class ThermoCouple : UserDefinedBlock
    {
        /// <summary>
        /// Controls the rendered appearance of the properties block
        /// </summary>
        public override Type PropertiesEditorType => typeof(UserDefinedBlockPropertyEditor);
    }
}
