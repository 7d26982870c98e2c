/*
 * Holds the shared brushes for account states. Converters such as UserLogTypeToColorConverter read
 * them by field. The static constructor runs Init, which assigns each field the same value as its
 * initializer.
 */
using System.Windows.Media;
using uneX.Hurricane.Xaml.Assets.Styles;

namespace NeocronSuite.Plugins.AccountManagement.Helper
{
    public static class AccountStateColors
    {
        /// <summary>
        /// These are public, non-readonly static fields. Any code can swap a brush, and readers see
        /// the new one only on their next read.
        /// </summary>
        public static SolidColorBrush PermanentBan = new SolidColorBrush(Colors.Red);
        public static SolidColorBrush TemporaryBan = new SolidColorBrush(Colors.OrangeRed);
        public static SolidColorBrush Warning = new SolidColorBrush(Colors.SandyBrown);
        public static SolidColorBrush CheatViolation = new SolidColorBrush(Colors.Red);
        public static SolidColorBrush Lift = new SolidColorBrush(Colors.Green);
        public static SolidColorBrush Modification = new SolidColorBrush(Colors.CornflowerBlue);
        /// <summary>
        /// Default is not a new brush. It refers to whatever CiColors.ContainerBackground holds
        /// when it is assigned.
        /// </summary>
        public static SolidColorBrush Default = CiColors.ContainerBackground;

        static AccountStateColors()
        {
            Init();
        }

        /// <summary>
        /// Each call creates new brush instances. Bindings that already took the old brushes keep
        /// showing them.
        /// </summary>
        public static void Init()
        {
            PermanentBan = new SolidColorBrush(Colors.Red);
            TemporaryBan = new SolidColorBrush(Colors.OrangeRed);
            Warning = new SolidColorBrush(Colors.SandyBrown);
            CheatViolation = new SolidColorBrush(Colors.Red);
            Lift = new SolidColorBrush(Colors.Green);
            Modification = new SolidColorBrush(Colors.CornflowerBlue);
            Default = CiColors.ContainerBackground;
        }
    }
}
