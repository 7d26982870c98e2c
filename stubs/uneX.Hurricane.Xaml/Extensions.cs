// Stand-in for the UI toolkit's extension methods: property copying and text extraction.
using System.Linq;

namespace uneX.Hurricane.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns a new T that holds the values of the source's same-named properties.
        /// </summary>
        public static T CopyPropertiesTo<T>(this object source) where T : new()
        {
            return source.CopyPropertiesTo(new T());
        }

        /// <summary>
        /// Copies every readable source property to the target's writable property of the same
        /// name, where the value's type can be assigned.
        /// </summary>
        public static T CopyPropertiesTo<T>(this object source, T target)
        {
            foreach (var from in source.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var to = target.GetType().GetProperty(from.Name);
                if (to != null && to.CanWrite && to.PropertyType.IsAssignableFrom(from.PropertyType))
                {
                    to.SetValue(target, from.GetValue(source));
                }
            }
            return target;
        }

        /// <summary>
        /// Returns the text between start and end. An empty start means from the beginning; a
        /// marker that is not found gives an empty string.
        /// </summary>
        public static string Extract(this string text, string start, string end)
        {
            var from = text.IndexOf(start);
            if (from < 0) return string.Empty;
            from += start.Length;
            var to = text.IndexOf(end, from);
            return to < 0 ? string.Empty : text.Substring(from, to - from);
        }
    }
}
