/*
 * Stateless extension helpers: null-or-empty tests for CRM entity collections, strings and lists,
 * a typed reader for DynamicEntity properties, a case-insensitive string comparison, and small XML
 * helpers. GetPropertyValue finds properties through EqualsIgnoreCase, and CrmCleanString relies
 * on the string IsNullOrEmpty. The helpers answer with a default value rather than an exception
 * for most missing or malformed input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Crm.Sdk;
using System.Xml.Linq;

namespace AlvoZa.Crm.ExternalView.Service.Common
{
    /// <summary>
    /// Utility functions for checking strings, collections, convert supporting 
    /// value types
    /// </summary>
    public static class Utils
    {
        #region Collection Helpers

        /// <summary>
        /// Returns true if the collection is null, empty or contains no business entities
        /// </summary>
        /// <param name="collection">The collection to test</param>
        /// <returns>True/False</returns>
        public static bool IsNullOrEmpty(this BusinessEntityCollection collection)
        {
            // A collection whose BusinessEntities list is null counts as empty, so callers can
            // make one check before enumerating.
            return (collection == null || collection.BusinessEntities == null || collection.BusinessEntities.Count == 0);
        }

        /// <summary>
        /// Returns true if the string is null or empty
        /// </summary>
        /// <param name="theString">The string to test</param>
        /// <returns>True/False</returns>
        public static bool IsNullOrEmpty(this string theString)
        {
            return string.IsNullOrEmpty(theString);
        }

        /// <summary>
        /// Returns true if the list is null or empty
        /// </summary>
        /// <param name="collection">The list to test</param>
        /// <returns>True/False</returns>
        public static bool IsNullOrEmpty<T>(this List<T> collection)
        {
            // Only a null list or a Count of zero counts as empty; a list holding null items does
            // not.
            return (collection == null || collection.Count == 0);
        }
        #endregion

        /// <summary>
        /// Gets the value of a property from a crm entity
        /// </summary>
        /// <typeparam name="T">The strong type</typeparam>
        /// <param name="entity">The entity</param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>The value</returns>
        public static T GetPropertyValue<T>(this DynamicEntity entity, string propertyName)
        {
            // Takes the first property whose name matches ignoring case, so a later property with
            // the same name is never read.
            var property = entity.Properties.FirstOrDefault(i => i.Name.EqualsIgnoreCase(propertyName));

            if (property == null)
                return default(T);

            object valueOfProperty = null;
            // The switch tests the runtime class name instead of type checks, so a subclass of one
            // of these property types matches no case and the method returns default(T).
            string propertyType = property.GetType().Name;

            switch (propertyType)
            {
                case "KeyProperty":
                    valueOfProperty = ((KeyProperty)property).Value.Value;
                    break;
                case "StringProperty":
                    valueOfProperty = ((StringProperty)property).Value;
                    break;
                case "PicklistProperty":
                    // T chooses the result: int gives the numeric code, string gives the label,
                    // and any other T leaves the value null, which returns default(T).
                    if (typeof(T).Equals(typeof(int)))
                        valueOfProperty = ((PicklistProperty)property).Value.Value;
                    else if (typeof(T).Equals(typeof(string)))
                        valueOfProperty = ((PicklistProperty)property).Value.name;
                    break;
                case "CrmBooleanProperty":
                    valueOfProperty = ((CrmBooleanProperty)property).Value.Value;
                    break;
                case "CrmDateTimeProperty":
                    // The UserTime value is returned, so T must match its type or the cast below
                    // fails and default(T) comes back.
                    valueOfProperty = ((CrmDateTimeProperty)property).Value.UserTime;
                    break;
                case "CrmDecimalProperty":
                    valueOfProperty = ((CrmDecimalProperty)property).Value.Value;
                    break;
                case "CrmFloatProperty":
                    valueOfProperty = ((CrmFloatProperty)property).Value.Value;
                    break;
                case "CrmMoneyProperty":
                    valueOfProperty = ((CrmMoneyProperty)property).Value.Value;
                    break;
                case "CrmNumberProperty":
                    valueOfProperty = ((CrmNumberProperty)property).Value.Value;
                    break;
                case "LookupProperty":
                    // Lookup and customer properties follow the picklist rule, except that Guid
                    // gives the referenced id.
                    if (typeof(T).Equals(typeof(Guid)))
                        valueOfProperty = ((LookupProperty)property).Value.Value;
                    else if (typeof(T).Equals(typeof(string)))
                        valueOfProperty = ((LookupProperty)property).Value.name;
                    break;
                case "CustomerProperty":
                    if (typeof(T).Equals(typeof(Guid)))
                        valueOfProperty = ((CustomerProperty)property).Value.Value;
                    else if (typeof(T).Equals(typeof(string)))
                        valueOfProperty = ((CustomerProperty)property).Value.name;
                    break;
                case "StatusProperty":
                    if (typeof(T).Equals(typeof(int)))
                        valueOfProperty = ((StatusProperty)property).Value.Value;
                    else if (typeof(T).Equals(typeof(string)))
                        valueOfProperty = ((StatusProperty)property).Value.name;
                    break;
                case "StateProperty":
                    // Unlike the other cases, the state property's Value is taken as is, with no
                    // inner .Value.
                    valueOfProperty = ((StateProperty)property).Value;
                    break;
                case "EntityNameReferenceProperty":
                    valueOfProperty = ((EntityNameReferenceProperty)property).Value.Value;
                    break;
            }

            try
            {
                if (valueOfProperty != null)
                {
                    // Unboxing needs the exact type: if a number property holds a boxed int and T
                    // is long, the cast throws, the catch swallows it, and default(T) comes back.
                    return (T)valueOfProperty;
                }
            }
            catch (Exception)
            {

            }
            
            // Reached when no case matched, the chosen value was null, or the cast failed.
            return default(T);
        }

        /// <summary>
        /// Ignore case string comparison
        /// </summary>
        /// <param name="firstString">First string</param>
        /// <param name="secondString">Second string</param>
        /// <returns>True if the first string and the second string are equal by ignoring case, false otherwise</returns>
        public static bool EqualsIgnoreCase(this string firstString, string secondString)
        {
            // Null and the empty string count as equal, so EqualsIgnoreCase(null, "") is true.
            if (string.IsNullOrEmpty(firstString) && string.IsNullOrEmpty(secondString))
                return true;
            if (string.IsNullOrEmpty(firstString) || string.IsNullOrEmpty(secondString))
                return false;
            // With the invariant culture, "ABC" and "abc" compare equal whatever the server's
            // culture.
            return firstString.Equals(secondString, StringComparison.InvariantCultureIgnoreCase);
        }

        public static string Encode(this XElement element, string encoding)
        {
            if (element == null)
            {//default result
                // A null element becomes an empty view result whose morerecords is false, so
                // callers always get a document.
                element = XElement.Parse(@"<viewresult morerecords=""false"" />");
            }

            StringBuilder elementContent = new StringBuilder(element.ToString());
            // The declaration is plain text put in front of the element's string; the characters
            // themselves are not re-encoded, so with "ISO-8859-1" the result begins with that
            // declaration.
            elementContent.Insert(0, string.Format(@"<?xml version=""1.0"" encoding=""{0}""?>", encoding));
            return elementContent.ToString();
        }

        /// <summary>
        /// Removes the percent characters from a string
        /// </summary>
        /// <param name="theString"></param>
        /// <returns></returns>
        public static string CrmCleanString(this string theString)
        {
            if (!theString.IsNullOrEmpty())
            {
                // Every percent sign is removed, so "10%off" becomes "10off"; null and empty input
                // both give an empty string.
                return theString.Replace("%", "");
            }
            return string.Empty;
        }

        /// <summary>
        /// Any string the Guid constructor rejects, null included, makes this return false instead
        /// of throwing.
        /// </summary>
        public static bool IsGuid(this string theString)
        {
            try
            {
                new Guid(theString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsInteger(this string theString)
        {
            int theInt;
            // Parses as an int, so "2147483648" overflows and gives false, as do null and "".
            return int.TryParse(theString, out theInt);
        }

        public static bool IsPicklist(this XElement element)
        {
            if (element == null)
            {
                return false;
            }

            // True only when the element has a name attribute and its text parses as an int, such
            // as a "name" of "Open" with the text 3.
            return ((element.Attribute("name") != null) && element.Value.IsInteger());
        }

        public static string GetAttributeValue(this XElement element, string attributeName)
        {
            if (element == null)
            {
                return string.Empty;
            }

            XAttribute attr = element.Attribute(attributeName);
            if (attr != null)
            {
                return attr.Value;
            }

            // A missing attribute and a null element both give an empty string, so callers cannot
            // tell either from an attribute set to "".
            return string.Empty;
        }
    }
}
