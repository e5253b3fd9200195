/*
 * WPF user control code-behind; its constructor just runs InitializeComponent, which builds the
 * control from its compiled markup before use.
 */
namespace Support.BlockGallery.PropertyEditors
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HyperlinkBlockPropertyEditor.xaml
    /// </summary>
    public partial class HyperlinkBlockPropertyEditor : UserControl
    {
        public HyperlinkBlockPropertyEditor()
        {
            this.InitializeComponent();
        }
    }
}
