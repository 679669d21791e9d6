using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Tallenex.InfiniSync.Core.Settings
{
    /// <summary>
    /// A TreeView on which several items can be selected: a click selects one item, a click with
    /// Ctrl adds it to the selection or takes it out. Selected items are marked with the attached
    /// IsItemSelected, and each change hands the selected items to SelectionCommand as a
    /// Collection&lt;object&gt;.
    /// </summary>
    public class MultiSelectTreeView : TreeView
    {
        public static readonly DependencyProperty IsItemSelectedProperty =
            DependencyProperty.RegisterAttached("IsItemSelected", typeof(bool), typeof(MultiSelectTreeView));

        public static readonly DependencyProperty SelectionCommandProperty =
            DependencyProperty.Register(nameof(SelectionCommand), typeof(ICommand), typeof(MultiSelectTreeView));

        private readonly List<TreeViewItem> _selected = new List<TreeViewItem>();

        public static bool GetIsItemSelected(DependencyObject item) => (bool)item.GetValue(IsItemSelectedProperty);

        public static void SetIsItemSelected(DependencyObject item, bool value) => item.SetValue(IsItemSelectedProperty, value);

        public ICommand SelectionCommand
        {
            get => (ICommand)GetValue(SelectionCommandProperty);
            set => SetValue(SelectionCommandProperty, value);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // The innermost item under the mouse is the one clicked.
            var source = e.OriginalSource as DependencyObject;
            while (source != null && !(source is TreeViewItem))
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            if (!(source is TreeViewItem item))
                return;

            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                _selected.ForEach(x => SetIsItemSelected(x, false));
                _selected.Clear();
            }

            if (_selected.Remove(item))
            {
                SetIsItemSelected(item, false);
            }
            else
            {
                _selected.Add(item);
                SetIsItemSelected(item, true);
            }

            SelectionCommand?.Execute(new Collection<object>(_selected.Select(x => x.DataContext).ToList()));
        }

        /// <summary>
        /// A new tree starts with nothing selected.
        /// </summary>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            _selected.Clear();
        }
    }
}
