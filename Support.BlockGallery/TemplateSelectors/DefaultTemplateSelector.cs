namespace Support.BlockGallery.TemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Shows a block with the view named after it: the class Blocks.X.BlockClasses.Name has the view Blocks.X.BlockViews.NameView.
    /// </summary>
    public class DefaultTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var blockType = item?.GetType();
            // For example, Blocks.CommonBlocks.BlockClasses.Hyperlink maps to
            // Blocks.CommonBlocks.BlockViews.HyperlinkView. The lookup searches only the block's
            // own assembly.
            var viewType = blockType?.Assembly.GetType(blockType.Namespace.Replace(".BlockClasses", ".BlockViews") + "." + blockType.Name + "View");

            // A null item, or a class with no matching view, falls back to the base selector,
            // which returns null.
            return viewType == null ? base.SelectTemplate(item, container) : new DataTemplate { VisualTree = new FrameworkElementFactory(viewType) };
        }
    }
}
