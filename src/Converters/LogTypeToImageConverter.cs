using System;
using System.Windows.Data;
using Neocron.Pegasus.Data.Enums;
using uneX.Hurricane.Xaml;

namespace NeocronSuite.Plugins.AccountManagement.Converters
{
    public class LogTypeToImageConverter : IValueConverter
    {
        /// <summary>
        /// Critical and Error use the error image, Info, Verbose and Warning the info image, and Warn
        /// the warn image. Any other type returns null, which shows no image. The cast throws for a
        /// null or non-enum value, and nothing here catches it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((SystemLogEnums)value)
            {
                case SystemLogEnums.Critical:
                    return ImageSourceHelper.GetResourceImage(GetType().Assembly, "Assets/Images/error.png");
                case SystemLogEnums.Info:
                    return ImageSourceHelper.GetResourceImage(GetType().Assembly, "Assets/Images/info.png");
                case SystemLogEnums.Verbose:
                    return ImageSourceHelper.GetResourceImage(GetType().Assembly, "Assets/Images/info.png");
                case SystemLogEnums.Warning:
                    return ImageSourceHelper.GetResourceImage(GetType().Assembly, "Assets/Images/info.png");
                case SystemLogEnums.Error:
                    return ImageSourceHelper.GetResourceImage(GetType().Assembly, "Assets/Images/error.png");
                case SystemLogEnums.Warn:
                    return ImageSourceHelper.GetResourceImage(GetType().Assembly, "Assets/Images/warn.png");
            }

            return null;
        }

        /// <summary>
        /// This converter only works one way, like the colour converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
