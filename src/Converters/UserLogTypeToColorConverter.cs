/*
 * Maps a user log type to the brush used to colour it in a WPF binding. The brushes come from
 * AccountStateColors, and any other type gets a new transparent brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Neocron.Pegasus.Data.Enums;
using NeocronSuite.Plugins.AccountManagement.Helper;

namespace NeocronSuite.Plugins.AccountManagement.Converters
{
    public class UserLogTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws for a null or non-UserLogEnums value. The empty catch swallows that,
            // and control falls through to the transparent brush at the end, so a bad value never
            // reaches the binding as an exception.
            try
            {
                switch ((UserLogEnums)value)
                {
                    case UserLogEnums.Ban:
                        // PermanentBan and CheatViolation are both red, so these two log types
                        // look the same.
                        return AccountStateColors.PermanentBan;
                    case UserLogEnums.TemporaryBan:
                        return AccountStateColors.TemporaryBan;
                    case UserLogEnums.Warn:
                        return AccountStateColors.Warning;
                    case UserLogEnums.CheatViolation:
                        return AccountStateColors.CheatViolation;
                    case UserLogEnums.Lift:
                        return AccountStateColors.Lift;
                    case UserLogEnums.Modification:
                        return AccountStateColors.Modification;
                    default:
                        return new SolidColorBrush(Colors.Transparent);
                }
            }
            catch (Exception)
            {
            }
            return new SolidColorBrush(Colors.Transparent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
