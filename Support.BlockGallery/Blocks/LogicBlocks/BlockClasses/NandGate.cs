/*
 * NAND gate block that adds nothing to its base block except choosing the generic user-defined
 * property editor.
 */
using System;
using Support.BlockGallery.Blocks.BaseBlocks;
using AnalogDevices.Csa;
using Support.BlockGallery.PropertyEditors;

namespace Support.BlockGallery.Blocks.LogicBlocks.BlockClasses
{
  public class NandGate : UserDefinedBlock
  {
    public override Type PropertiesEditorType
    {
      get { return typeof(UserDefinedBlockPropertyEditor); }
    }
  }
}
