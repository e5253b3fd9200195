/*
 * Code-behind for a user control whose only logic is loading its XAML-defined content through
 * InitializeComponent in the constructor.
 */
namespace Support.BlockGallery.Blocks.BaseBlocks.BaseControls
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BlockHeaderLabel.xaml
    /// </summary>
    public partial class BlockHeaderLabel : UserControl
    {
        public BlockHeaderLabel()
        {
            this.InitializeComponent();
        }
    }
}
