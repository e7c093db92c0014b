// Stand-in for the Silverlight runtime's System.Windows element base types: a plain replacement,
// draws nothing. An element knows its parent; MouseLeftButtonDown bubbles up through the parents.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "System.Windows.Media")]

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement
    {
        internal int row, column;   // Grid.Row, Grid.Column

        public UIElement()
        {
            IsHitTestVisible = true;
        }

        /// <summary>The element that holds this one (panel, content owner), or null.</summary>
        public UIElement Parent { get; internal set; }
        public Visibility Visibility { get; set; }
        public bool IsHitTestVisible { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;

        /// <summary>A user can hit the element only if it and all its parents are visible and hit-test visible.</summary>
        internal bool CanBeHit
        {
            get
            {
                for (UIElement e = this; e != null; e = e.Parent)
                    if (!e.IsHitTestVisible || e.Visibility != Visibility.Visible) return false;
                return true;
            }
        }

        internal void RaiseMouseLeftButtonDown()
        {
            MouseButtonEventArgs args = new MouseButtonEventArgs();
            for (UIElement e = this; e != null && !args.Handled; e = e.Parent)
                if (e.MouseLeftButtonDown != null) e.MouseLeftButtonDown(e, args);
        }

        internal virtual IEnumerable<UIElement> ChildElements { get { yield break; } }
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>Finds a named element of this element's tree, without entering other user controls' trees.</summary>
        public object FindName(string name)
        {
            return Find(this, name, this);
        }

        static FrameworkElement Find(UIElement e, string name, FrameworkElement scope)
        {
            FrameworkElement fe = e as FrameworkElement;
            if (fe != null && fe.Name == name) return fe;
            if (e != scope && e is UserControl) return null;
            foreach (UIElement child in e.ChildElements)
            {
                FrameworkElement found = Find(child, name, scope);
                if (found != null) return found;
            }
            return null;
        }
    }

    public static class Application
    {
        /// <summary>Builds a page's XAML, embedded in the component's assembly, onto the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            string name = path.Substring(path.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
            XamlReader.LoadComponent(component, name);
        }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    /// <summary>
    /// Not in Silverlight: input a host gives as a user would, since nothing is drawn. An element that
    /// cannot be hit (it or a parent is collapsed or not hit-test visible) takes no input: false.
    /// </summary>
    public static class UserInput
    {
        /// <summary>Presses the left button on the element: MouseLeftButtonDown bubbles up from it.</summary>
        public static bool MouseLeftButtonDown(UIElement element)
        {
            if (!element.CanBeHit) return false;
            element.RaiseMouseLeftButtonDown();
            return true;
        }

        /// <summary>Clicks an enabled button; a check box toggles IsChecked first, then raises Click.</summary>
        public static bool Click(ButtonBase button)
        {
            if (!button.CanBeHit || !button.IsEnabled) return false;
            button.OnClick();
            return true;
        }

        /// <summary>Selects the item at the index of an enabled list box: SelectionChanged is raised.</summary>
        public static bool Select(ListBox listBox, int index)
        {
            if (!listBox.CanBeHit || !listBox.IsEnabled) return false;
            listBox.SelectedIndex = index;
            return true;
        }
    }
}

