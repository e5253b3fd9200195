/*
 * Code-behind for a XAML user control whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Support.BlockGallery.Blocks.CommonBlocks.BlockViews
{
    /// <summary>
    /// Interaction logic for ThermoCoupleView.xaml
    /// </summary>
    public partial class ThermoCoupleView : UserControl
    {
        public ThermoCoupleView()
        {
            // Without this call, the elements declared in the XAML are never created.
            this.InitializeComponent();
        }
    }
}
