/*
 * XNOR gate block that takes all of its behaviour from the user-defined block base.
 */
using Support.BlockGallery.Blocks.BaseBlocks;
using AnalogDevices.Csa;
using Support.BlockGallery.PropertyEditors;

namespace Support.BlockGallery.Blocks.LogicBlocks.BlockClasses
{
  public class XnorGate : UserDefinedBlock
  {
  }
}
