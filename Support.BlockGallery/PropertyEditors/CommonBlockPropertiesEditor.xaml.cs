/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent, the
 * generated method that loads its markup.
 */
namespace Support.BlockGallery.PropertyEditors
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CommonBlockPropertiesEditor.xaml
    /// </summary>
    public partial class CommonBlockPropertiesEditor : UserControl
    {
        public CommonBlockPropertiesEditor()
        {
            this.InitializeComponent();
        }
    }
}
