// Stand-in for the UI toolkit's styled window and colours: a plain Window and a neutral brush.
using System.Windows;
using System.Windows.Media;

namespace uneX.Hurricane.Xaml.Custom.Windows
{
    public class CiWindow : Window
    {
    }
}

namespace uneX.Hurricane.Xaml.Assets.Styles
{
    public static class CiColors
    {
        public static SolidColorBrush ContainerBackground = new SolidColorBrush(Colors.WhiteSmoke);
    }
}
