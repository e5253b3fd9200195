/*
 * WPF user control code-behind whose constructor only calls the generated InitializeComponent to
 * load the control's markup.
 */
namespace Support.BlockGallery.PropertyEditors
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StaticBlockPropertyEditor.xaml
    /// </summary>
    public partial class StaticBlockPropertyEditor : UserControl
    {
        public StaticBlockPropertyEditor()
        {
            this.InitializeComponent();
        }
    }
}
