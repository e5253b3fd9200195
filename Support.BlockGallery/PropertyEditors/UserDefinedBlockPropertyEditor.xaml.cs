/*
 * WPF user control code-behind: its constructor calls InitializeComponent, the generated method
 * that builds the control from markup.
 */
namespace Support.BlockGallery.PropertyEditors
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UserDefinedBlockPropertyEditor.xaml
    /// </summary>
    public partial class UserDefinedBlockPropertyEditor : UserControl
    {
        public UserDefinedBlockPropertyEditor()
        {
            this.InitializeComponent();
        }
    }
}
