using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Presentation.Forms.Controls
{
    /// <summary>
    /// How CustomSelection offers its items.
    /// </summary>
    public enum SelectionType
    {
        SingleCheckBox
    }

    /// <summary>
    /// Offers a single choice among ItemsSource, one check box per item labelled with its
    /// ToString(), laid out in ColumnNumber columns. Checking a box selects its item and unchecks
    /// the others; SelectedItem binds two-way by default. The check boxes have the AutomationIds
    /// Option0, Option1 and so on.
    /// </summary>
    public class CustomSelection : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CustomSelection),
            propertyChanged: (bindable, oldValue, newValue) => ((CustomSelection)bindable).ShowItems());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(CustomSelection), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomSelection)bindable).ShowSelection());

        private readonly Dictionary<CheckBox, object> checkBoxes = new Dictionary<CheckBox, object>();

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Read when the items are laid out.
        /// </summary>
        public int ColumnNumber { get; set; } = 1;

        public SelectionType SelectionType { get; set; }

        private void ShowItems()
        {
            checkBoxes.Clear();
            var grid = new Grid();
            for (var column = 0; column < ColumnNumber; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            var index = 0;
            foreach (var item in ItemsSource ?? new object[0])
            {
                var checkBox = new CheckBox { IsChecked = Equals(item, SelectedItem), AutomationId = $"Option{index}" };
                checkBox.CheckedChanged += (sender, e) =>
                {
                    if (e.Value)
                    {
                        SelectedItem = item;
                    }
                    else if (Equals(item, SelectedItem))
                    {
                        SelectedItem = null;
                    }
                };
                checkBoxes.Add(checkBox, item);

                var option = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { checkBox, new Label { Text = item.ToString(), VerticalOptions = LayoutOptions.Center } } };
                grid.Children.Add(option, index % ColumnNumber, index / ColumnNumber);
                index++;
            }

            Content = grid;
        }

        private void ShowSelection()
        {
            foreach (var pair in checkBoxes)
            {
                pair.Key.IsChecked = Equals(pair.Value, SelectedItem);
            }
        }
    }
}
