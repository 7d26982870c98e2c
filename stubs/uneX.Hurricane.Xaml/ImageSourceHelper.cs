// Stand-in for the UI toolkit's image helper: loads an image resource through a pack URI.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace uneX.Hurricane.Xaml
{
    public static class ImageSourceHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource GetResourceImage(string path)
        {
            return GetResourceImage(Assembly.GetCallingAssembly(), path);
        }

        public static ImageSource GetResourceImage(Assembly assembly, string path)
        {
            return new BitmapImage(new Uri($"pack://application:,,,/{assembly.GetName().Name};component/{path.TrimStart('/')}"));
        }
    }
}
