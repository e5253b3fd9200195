namespace Support.BlockGallery.PropertyEditors
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LabelEditor.xaml
    /// </summary>
    public partial class LabelEditor : UserControl
    {
        public LabelEditor()
        {
            // Builds the controls declared in LabelEditor.xaml. The generated partial class
            // supplies this method.
            this.InitializeComponent();
        }
    }
}
