/*
 * Terminal block holding a terminal count that its setter accepts only from 1 to 99. The count is
 * saved as an attribute after the base block data and loaded back through the same setter.
 */
using System;
using Support.BlockGallery.Blocks.BaseBlocks;
using System.Xml.Linq;
using AnalogDevices.Csa;
using AnalogDevices.Csa.Validation;
using Support.BlockGallery.PropertyEditors;

namespace Support.BlockGallery.Blocks.ConnectorBlocks.BlockClasses
{
  public class TerminalBlock : UserDefinedBlock
  {
    private int numTerminals;
    public override Type PropertiesEditorType
    {
      get { return typeof(TerminalBlockPropertyEditor); }
    }
    public int NumTerminals
    {
      get { return numTerminals; }
      set
      {
        // An out-of-range value, e.g. 0 or 100, keeps the previous count and adds a ValueInvalid
        // error for "NumTerminals".
        if (value > 0 && value <100)
        {
          Validation.ClearErrors();
          SetPropertyValue(ref numTerminals, value, "NumTerminals");
        }
        else
        {
          Validation.AddError(this, "NumTerminals", ValidationMessageCode.ValueInvalid, 
            "Value must be a sensible integer value greater than 0");
        }
      }
    }

    protected override void SerializeBlockInformation(XElement info)
    {
      base.SerializeBlockInformation(info);
      info.AddAttribute("NumTerminals", NumTerminals.ToString());
    }

    protected override void DeserializeBlockInformation(XElement info)
    {
      base.DeserializeBlockInformation(info);
      // Loading passes 2 as the fallback, and because it goes through the setter, stored values
      // are range-checked.
      NumTerminals = info.AttributeValue<int>("NumTerminals", 2);
    }
  }
}
