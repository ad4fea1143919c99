/*
 * Lets enum members carry display text through EnumDescriptionAttribute, and turns an enum type
 * into a list of value/text pairs for data binding. GetDescription reads the attribute from the
 * member's field and falls back to the member name; ToList calls it for every value.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System;

namespace MessageLock.Utils
{
    #region Enums
    /// <summary>
    /// With AllowMultiple false a member carries at most one description, which is why
    /// GetDescription reads only attributes[0].
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class EnumDescriptionAttribute : Attribute
    {
        private string description;
        /// <summary>
        /// Get the description of the Enum. Localized where necessary.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
        }
        /// <summary>
        /// Sets the description for the Enum
        /// </summary>
        /// <param name="description"></param>
        public EnumDescriptionAttribute(string description)
        {
            this.description = description;
        }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// Shared by both helpers, so the reported parameter name is always "type".
        /// </summary>
        private static void CheckNullType(object type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
        }

        /// <summary>
        /// Gets the description of a member of an Enum.
        /// </summary>
        /// <param name="value">THe value of the Enum item</param>
        /// <returns></returns>
        public static string GetDescription(Enum value)
        {
            CheckNullType(value);
            // ToString yields the member name, which is used to find the matching field. The value
            // must be a single defined member, because a combined or undefined value yields text
            // that names no field.
            string result = value.ToString();
            System.Reflection.FieldInfo fi = value.GetType().GetField(result);
            EnumDescriptionAttribute[] attributes = (EnumDescriptionAttribute[])fi.GetCustomAttributes(typeof(EnumDescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                result = attributes[0].Description;
            }
            return result;

        }

        /// <summary>
        /// Converts an Enum type to an IList for use as a data source object.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>Enum Description List</returns>
        public static IList ToList(Type type)
        {
            // Enum.GetValues throws ArgumentException when type is not an enum.
            CheckNullType(type);
            ArrayList list = new ArrayList();
            Array enumValues = Enum.GetValues(type);

            foreach (Enum value in enumValues)
            {
                // Order follows Enum.GetValues, which sorts by underlying value. Example: A = 2
                // described "Two" and B = 1 with no attribute give [(B, "B"), (A, "Two")]. Bind
                // Key as the value member and Value as the display member.
                list.Add(new KeyValuePair<Enum, string>(value, GetDescription(value)));
            }

            return list;

        }
    }
    #endregion Enums
}
