/*
 * Stand-in for Outlook's UserProperties and UserProperty: named values kept with the item
 * ("User.<name>" lines of item.txt).
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections;
    using System.Collections.Generic;

    public class UserProperties : IEnumerable
    {
        internal readonly List<UserProperty> list = new List<UserProperty>();

        /// <summary>
        /// Null when the item has no property of that name.
        /// </summary>
        public UserProperty this[string Name]
        {
            get { return Find(Name); }
        }

        public UserProperty Find(string Name)
        {
            return list.Find(p => p.Name == Name);
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            UserProperty p = Find(Name);
            if (p == null)
                list.Add(p = new UserProperty(Name, Type));
            return p;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class UserProperty
    {
        internal UserProperty(string name, OlUserPropertyType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public OlUserPropertyType Type { get; private set; }
        public object Value { get; set; }
    }
}
