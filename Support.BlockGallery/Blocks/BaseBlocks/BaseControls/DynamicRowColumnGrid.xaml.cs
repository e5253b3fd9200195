/*
 * Builds a grid of templated cells as ItemsControl items: RowCount horizontal StackPanels, each
 * holding ColumnCount ContentControls that share ElementTemplate. All three dependency properties
 * send their changes to one static callback, which discards and rebuilds the whole item list, so
 * changing any one value recreates every cell. WPF runs a property-changed callback only when the
 * effective value changes, so the 2 by 2 defaults alone add no items until one of the properties
 * is set.
 */
namespace Support.BlockGallery.Blocks.BaseBlocks.BaseControls
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DynamicRowColumnGrid.xaml
    /// </summary>
    public partial class DynamicRowColumnGrid : ItemsControl
    {
        /// <summary>
        /// With the null default the cells get no template; setting a template triggers a rebuild,
        /// so every cell picks it up.
        /// </summary>
        public static readonly DependencyProperty ElementTemplateProperty =
            DependencyProperty.Register("ElementTemplate", typeof(DataTemplate), typeof(DynamicRowColumnGrid),
            new PropertyMetadata(null, DependencyPropertiesChanged));
        public static readonly DependencyProperty RowCountProperty =
            DependencyProperty.Register("RowCount", typeof(int), typeof(DynamicRowColumnGrid),
            new PropertyMetadata(2, DependencyPropertiesChanged));
        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.Register("ColumnCount", typeof(int), typeof(DynamicRowColumnGrid),
            new PropertyMetadata(2, DependencyPropertiesChanged));

        public DynamicRowColumnGrid()
        {
            this.InitializeComponent();
        }

        [Description("The number of columns to display.")]
        public int ColumnCount
        {
            get
            {
                return (int)GetValue(ColumnCountProperty);
            }
            set
            {
                SetValue(ColumnCountProperty, value);
            }
        }

        [Description("The number of rows to display.")]
        public int RowCount
        {
            get
            {
                return (int)GetValue(RowCountProperty);
            }
            set
            {
                SetValue(RowCountProperty, value);
            }
        }

        public DataTemplate ElementTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ElementTemplateProperty);
            }
            set
            {
                SetValue(ElementTemplateProperty, value);
            }
        }

        private static int GetRowCount(DependencyObject dependencyObject)
        {
            return (int)dependencyObject.GetValue(RowCountProperty);
        }

        private static int GetColumnCount(DependencyObject dependencyObject)
        {
            return (int)dependencyObject.GetValue(ColumnCountProperty);
        }

        private static DataTemplate GetElementTemplate(DependencyObject dependencyObject)
        {
            return (DataTemplate)dependencyObject.GetValue(ElementTemplateProperty);
        }

        /// <summary>
        /// Clears Items first, so a rebuild replaces the old cells instead of appending to them. A
        /// count of zero or below skips its loop, which leaves the grid empty or its rows empty.
        /// For RowCount 3 and ColumnCount 4, this adds 3 panels that hold 12 ContentControls in
        /// all.
        /// </summary>
        private static void UpdateVisibleChildren(DependencyObject dependencyObject)
        {
            var grid = dependencyObject as DynamicRowColumnGrid;
            grid.Items.Clear();

            for (int i = 0; i < GetRowCount(dependencyObject); i++)
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal };

                for (int j = 0; j < GetColumnCount(dependencyObject); j++)
                {
                    // Only ContentTemplate is set on each cell; no Content is assigned here.
                    var content = new ContentControl { ContentTemplate = GetElementTemplate(dependencyObject) };
                    panel.Children.Add(content);
                }
                grid.Items.Add(panel);
            }
        }
        /// <summary>
        /// Shared by all three properties, so the rebuild is the same whichever one changed.
        /// </summary>
        public static void DependencyPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisibleChildren(d);
        }
    }
}
