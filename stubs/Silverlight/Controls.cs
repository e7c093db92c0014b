// Stand-in for the Silverlight runtime's System.Windows.Controls (and the grid's GridLength): a plain
// replacement, draws nothing. Panels, content owners and list boxes hold elements and values only.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// Keeps controls as plain values: panels and content owners set each child's Parent, and list
    /// boxes keep the selection as an index. Nothing is measured or drawn.
    /// </summary>
    public enum GridUnitType { Auto, Pixel, Star }

    [TypeConverter(typeof(GridLengthConverter))]
    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) : this()
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }

    /// <summary>Reads "Auto", "*", "2*" and pixel numbers.</summary>
    public class GridLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = ((string)value).Trim();
            if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (s.EndsWith("*"))
                return new GridLength(s.Length == 1 ? 1 : double.Parse(s.Substring(0, s.Length - 1), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture), GridUnitType.Pixel);
        }
    }
}

namespace System.Windows.Controls
{
    /// <summary>A panel's children: adding sets the child's parent, removing clears it.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            // Adding an element that already has a parent only repoints Parent in this stub,
            // whereas Silverlight throws.
            base.InsertItem(index, item);
            item.Parent = owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        internal override IEnumerable<UIElement> ChildElements { get { return Children; } }
    }

    public class Canvas : Panel { }
    public class StackPanel : Panel { }

    public class RowDefinition { }

    public class ColumnDefinition
    {
        /// <summary>
        /// A new column's Width here is a zero Auto length, while Silverlight makes a new column
        /// one star wide.
        /// </summary>
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public Grid()
        {
            RowDefinitions = new List<RowDefinition>();
            ColumnDefinitions = new List<ColumnDefinition>();
        }

        public List<RowDefinition> RowDefinitions { get; private set; }
        public List<ColumnDefinition> ColumnDefinitions { get; private set; }

        public static int GetRow(UIElement element) { return element.row; }
        public static void SetRow(UIElement element, int value) { element.row = value; }
        public static int GetColumn(UIElement element) { return element.column; }
        public static void SetColumn(UIElement element, int value) { element.column = value; }
    }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// FontSize starts at 0 and Foreground at null here, unlike Silverlight's default size of
        /// 11 and black text.
        /// </summary>
        public TextBlock() { Text = string.Empty; }
        public string Text { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }

    public class Control : FrameworkElement
    {
        public Control() { IsEnabled = true; }
        public bool IsEnabled { get; set; }
    }

    public class TextBox : Control
    {
        public TextBox() { Text = string.Empty; }
        public string Text { get; set; }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                if (content != null) content.Parent = null;
                if (value != null) value.Parent = this;
                content = value;
            }
        }

        internal override IEnumerable<UIElement> ChildElements { get { if (content != null) yield return content; } }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get { return content; }
            set
            {
                UIElement old = content as UIElement, element = value as UIElement;
                if (old != null) old.Parent = null;
                if (element != null) element.Parent = this;
                content = value;
            }
        }

        internal override IEnumerable<UIElement> ChildElements { get { if (content is UIElement) yield return (UIElement)content; } }
    }

    public class Button : ButtonBase { }
    public class CheckBox : ToggleButton { }

    public class ListBox : Selector { }

    /// <summary>
    /// Carries no AddedItems or RemovedItems in this stub, unlike Silverlight's event data.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>A list's items; clearing it clears the selection.</summary>
    public class ItemCollection : Collection<object>
    {
        readonly Selector owner;

        internal ItemCollection(Selector owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only Clear resets the selection here. Removing the selected item leaves SelectedIndex as
        /// it is, whereas Silverlight updates the selection.
        /// </summary>
        protected override void ClearItems()
        {
            owner.SelectedIndex = -1;
            base.ClearItems();
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ButtonBase
    {
        public ToggleButton() { IsChecked = false; }
        public bool? IsChecked { get; set; }

        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class Selector : Control
    {
        int selectedIndex = -1;

        public Selector()
        {
            Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; private set; }
        public object SelectedItem { get { return selectedIndex < 0 ? null : Items[selectedIndex]; } }

        /// <summary>Setting it to another index raises SelectionChanged; -1 selects nothing.</summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                selectedIndex = value;
                if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs());
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }
}
