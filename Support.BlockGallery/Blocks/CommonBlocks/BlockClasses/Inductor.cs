using Support.BlockGallery.Blocks.BaseBlocks;
using Support.BlockGallery.PropertyEditors;
using System;

namespace Support.BlockGallery.Blocks.CommonBlocks.BlockClasses
{
    /// <summary>
    /// Inductor block; its properties are shown with the static block property editor.
    /// </summary>
    public class Inductor : UserDefinedBlock
    {
        /// <summary>
        /// Controls the rendered appearance of the properties block
        /// </summary>
        public override Type PropertiesEditorType => typeof(StaticBlockPropertyEditor);
    }
}
