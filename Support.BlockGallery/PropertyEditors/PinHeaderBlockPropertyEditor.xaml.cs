/*
 * Code-behind of a WPF user control: construction calls InitializeComponent, the generated loader
 * of its markup, and adds nothing more.
 */
namespace Support.BlockGallery.PropertyEditors
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PinHeaderBlockPropertyEditor.xaml
    /// </summary>
    public partial class PinHeaderBlockPropertyEditor : UserControl
    {
        public PinHeaderBlockPropertyEditor()
        {
            this.InitializeComponent();
        }
    }
}
