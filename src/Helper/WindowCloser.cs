using System.Windows;

namespace NeocronSuite.Plugins.AccountManagement.Helper
{
    /// <summary>
    /// Closes the window it is set on when the bound value turns false, so a dialog closes itself
    /// when its view model's IsOpen is set to false.
    /// </summary>
    public static class WindowCloser
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.RegisterAttached(
            "IsOpen", typeof(bool), typeof(WindowCloser), new PropertyMetadata(true, OnIsOpenChanged));

        public static bool GetIsOpen(DependencyObject element)
        {
            return (bool)element.GetValue(IsOpenProperty);
        }

        public static void SetIsOpen(DependencyObject element, bool value)
        {
            element.SetValue(IsOpenProperty, value);
        }

        private static void OnIsOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue && element is Window window)
            {
                window.Close();
            }
        }
    }
}
