/*
 * NOR gate block that overrides the base default input port position with 0.16 and uses the
 * generic user-defined property editor.
 */
using System;
using Support.BlockGallery.Blocks.BaseBlocks;
using AnalogDevices.Csa;
using Support.BlockGallery.PropertyEditors;

namespace Support.BlockGallery.Blocks.LogicBlocks.BlockClasses
{
  public class NorGate : UserDefinedBlock
  {
    public override double DefaultInputPortPosition
    {
      get { return 0.16; }
    }
    public override Type PropertiesEditorType
    {
      get { return typeof(UserDefinedBlockPropertyEditor); }
    }
  }
}
