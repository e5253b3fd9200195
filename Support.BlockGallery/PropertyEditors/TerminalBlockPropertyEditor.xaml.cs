/*
 * Code-behind for a WPF user control; the constructor does nothing beyond InitializeComponent,
 * which loads and connects its markup.
 */
namespace Support.BlockGallery.PropertyEditors
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TerminalBlockPropertyEditor.xaml
    /// </summary>
    public partial class TerminalBlockPropertyEditor : UserControl
    {
        public TerminalBlockPropertyEditor()
        {
            this.InitializeComponent();
        }
    }
}
