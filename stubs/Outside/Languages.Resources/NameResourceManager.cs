// Part of the stand-ins for the outside resource classes (Languages.Resources.*): a resource
// manager whose text for a key is the key itself, when the resource class has a string member of
// that name; any other key has no text (null), as with a key missing from a real resource.
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Languages.Resources
{
    internal sealed class NameResourceManager : ResourceManager
    {
        private readonly System.Type _resourceClass;

        internal NameResourceManager(System.Type resourceClass)
        {
            _resourceClass = resourceClass;
        }

        public override string GetString(string name)
        {
            return GetString(name, null);
        }

        public override string GetString(string name, CultureInfo culture)
        {
            if (name == null)
            {
                return null;
            }

            var member = _resourceClass.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            return member != null && member.PropertyType == typeof(string) ? name : null;
        }
    }
}
