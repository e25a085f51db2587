using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Crm.Sdk;
using System.Web.Configuration;
using System.Xml.Linq;
using Microsoft.Crm.SdkTypeProxy;

namespace Ixrelor.Crm.ViewProxy.Service.Common
{
    /// <summary>
    /// Utility functions
    /// </summary>
    public static class Utils
    {
        #region Extensions
        /// <summary>
        /// Checks if a BusinessEntity Collection is Null or Empty
        /// </summary>
        /// <param name="collection">Collection</param>
        /// <returns>true if null or empty; otherwise false</returns>
        public static bool IsNullOrEmpty(this BusinessEntityCollection collection)
        {
            // A collection whose BusinessEntities list is null also counts as empty.
            return (collection == null || collection.BusinessEntities == null || collection.BusinessEntities.Count == 0);
        }

        /// <summary>
        /// Checks if a String is Null or Empty
        /// </summary>
        /// <param name="theString"></param>
        /// <returns>True if null or empty, else false</returns>
        public static bool IsNullOrEmpty(this string theString)
        {
            return string.IsNullOrEmpty(theString);
        }

        /// <summary>
        /// Check if a List object is Null or Empty
        /// </summary>
        /// <param name="collection">List collection</param>
        /// <returns>true if null or empty; otherwise false</returns>
        public static bool IsNullOrEmpty<T>(this List<T> collection)
        {
            return (collection == null || collection.Count == 0);
        }

        /// <summary>
        /// Gets the dynamic entity's property value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="propertyName"></param>
        /// <returns>Cast value of the property</returns>
        public static T GetPropertyValue<T>(this DynamicEntity entity, string propertyName)
        {
            //Find the property by name
            Property p = entity.Properties.FirstOrDefault(i => i.Name.EqualsIgnoreCase(propertyName));
            //Return default value if property is null
            if (p == null) return default(T);
            //Cast to object
            object result = null;
            // The match is on the exact runtime type name, so a subclass of a listed property type
            // falls through, and any unlisted type leaves result null and yields default(T).
            switch (p.GetType().Name)
            {
                case "KeyProperty":
                    result = (p as KeyProperty).Value.Value;
                    break;
                case "StringProperty":
                    result = (p as StringProperty).Value;
                    break;
                case "PicklistProperty":
                    // Picklist values are only read for T of int (the option value) or string (its
                    // name). Any other T gets default(T).
                    if (typeof(T).Equals(typeof(int))) result = (p as PicklistProperty).Value.Value;
                    else if (typeof(T).Equals(typeof(string))) result = (p as PicklistProperty).Value.name;
                    break;
                case "CrmBooleanProperty":
                    result = (p as CrmBooleanProperty).Value.Value;
                    break;
                case "CrmDateTimeProperty":
                    // Uses the user-time form of the date, not the universal one, so T must match
                    // the type of UserTime for the cast below to succeed.
                    result = (p as CrmDateTimeProperty).Value.UserTime;
                    break;
                case "CrmDecimalProperty":
                    result = (p as CrmDecimalProperty).Value.Value;
                    break;
                case "CrmFloatProperty":
                    result = (p as CrmFloatProperty).Value.Value;
                    break;
                case "CrmMoneyProperty":
                    result = (p as CrmMoneyProperty).Value.Value;
                    break;
                case "CrmNumberProperty":
                    result = (p as CrmNumberProperty).Value.Value;
                    break;
                case "LookupProperty":
                    // Lookup and customer values give the name for string and the id for Guid. Any
                    // other T gets default(T).
                    if (typeof(T).Equals(typeof(string))) result = (p as LookupProperty).Value.name;
                    else if (typeof(T).Equals(typeof(Guid))) result = (p as LookupProperty).Value.Value;
                    break;
                case "CustomerProperty":
                    if (typeof(T).Equals(typeof(string))) result = (p as CustomerProperty).Value.name;
                    else if (typeof(T).Equals(typeof(Guid))) result = (p as CustomerProperty).Value.Value;
                    break;
                case "StatusProperty":
                    if (typeof(T).Equals(typeof(string))) result = (p as StatusProperty).Value.name;
                    else if (typeof(T).Equals(typeof(int))) result = (p as StatusProperty).Value.Value;
                    break;
                case "StateProperty":
                    // The state value is passed through as is, with no inner Value to unwrap.
                    result = (p as StateProperty).Value;
                    break;
                case "EntityNameReferenceProperty":
                    result = (p as EntityNameReferenceProperty).Value.Value;
                    break;
            }
            
            //Cast to T using try-catch
            try
            {
                // (T)result is an unboxing cast, which needs the exact boxed type, so asking for
                // double from a decimal property throws here. The throw is swallowed, so a missing
                // property, an unhandled type and a mismatched T all return default(T).
                if (result != null)
                    return (T)result;
            }
            catch { }
            return default(T);
        }

        /// <summary>
        /// Case insensitive comparison between 2 strings
        /// </summary>
        /// <param name="firstString">First string</param>
        /// <param name="secondString">Second string</param>
        /// <returns></returns>
        public static bool EqualsIgnoreCase(this string firstString, string secondString)
        {
            //If both are null or empty, return true
            if(string.IsNullOrEmpty(firstString) && string.IsNullOrEmpty(secondString))
            {
                // Null and empty are treated as equal, so null matched against "" returns true.
                return true;
            }

            //If only one is null or empty return false
            if (string.IsNullOrEmpty(firstString) || string.IsNullOrEmpty(secondString)) return false;

            //return the case-insensitive comparison
            return firstString.Equals(secondString, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Encodes this XML element to an XML-friendly string
        /// </summary>
        /// <param name="element">This XML element</param>
        /// <param name="encoding">Encoding to use</param>
        /// <returns></returns>
        public static string Encode(this XElement element, string encoding)
        {
            if (element == null)
            {
                // A null element becomes an empty viewresult root, so callers always get a
                // well-formed document.
                element = XElement.Parse("<viewresult />");
            }
            StringBuilder xmlString = new StringBuilder(element.ToString());
            // The declaration only labels the text. No characters are converted to that encoding
            // here, so the transport must write the string in the encoding it names.
            xmlString.Insert(0, string.Format("<?xml version=\"1.0\" encoding=\"{0}\"?>", encoding));
            return xmlString.ToString();
        }

        /// <summary>
        /// Removes the percent characters from this string
        /// </summary>
        /// <param name="theString">this string</param>
        /// <returns></returns>
        public static string CrmCleanString(this string theString)
        {
            if (!theString.IsNullOrEmpty())
            {
                // Every percent sign is removed, not just leading or trailing ones.
                return theString.Replace(@"%", "");
            }
            // Null input returns an empty string, never null.
            return string.Empty;
        }
        #endregion
    }
}
