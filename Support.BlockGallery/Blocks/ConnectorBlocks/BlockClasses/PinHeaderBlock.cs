/*
 * Pin header block holding a row and column count, each accepted only from 1 to 99. Both counts
 * are saved as attributes after the base block data and loaded back through the same setters.
 */
using System;
using Support.BlockGallery.Blocks.BaseBlocks;
using System.Xml.Linq;
using AnalogDevices.Csa;
using AnalogDevices.Csa.Validation;
using Support.BlockGallery.PropertyEditors;

namespace Support.BlockGallery.Blocks.ConnectorBlocks.BlockClasses
{
  public class PinHeaderBlock : UserDefinedBlock
  {
    /// <summary>
    /// Both counts start at 0 until a setter stores an accepted value.
    /// </summary>
    private int rows;
    private int columns;
    public override Type PropertiesEditorType
    {
      get { return typeof(PinHeaderBlockPropertyEditor); }
    }

    public int Columns
    {
      get { return columns; }
      set
      {
        // A rejected value leaves the field unchanged and records a ValueInvalid error under
        // "Columns". An accepted value first clears that property's errors.
        if (value > 0 && value < 100)
        {
          Validation.ClearErrors("Columns");
          SetPropertyValue(ref columns, value, "Columns");
        }
        else
        {
          Validation.AddError(this, "Columns", ValidationMessageCode.ValueInvalid, 
            "Must be an integer value between 0 and 100");
        }
      }
    }
    public int Rows
    {
      get { return rows; }
      set 
      {
        if (value > 0 && value < 100)
        {
          Validation.ClearErrors("Rows");
          SetPropertyValue(ref rows, value, "Rows");
        }
        else
        {
          Validation.AddError(this, "Rows", ValidationMessageCode.ValueInvalid, 
            "Must be an integer value between 0 and 100");
        }
      }
    }

    protected override void SerializeBlockInformation(XElement info)
    {
      base.SerializeBlockInformation(info);
      info.AddAttribute("Columns", Columns.ToString());
      info.AddAttribute("Rows", Rows.ToString());
    }

    protected override void DeserializeBlockInformation(XElement info)
    {
      base.DeserializeBlockInformation(info);
      // Loading falls back to 5 columns and 2 rows. An out-of-range stored value, e.g. 150, keeps
      // the current count and records an error.
      Columns = info.AttributeValue<int>("Columns", 5);
      Rows = info.AttributeValue<int>("Rows", 2);
    }
  }
}
