/*
 * Exposes standard values, their exclusivity, and string validation for each domain property ID.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// A common denominator for all metadata-provider implementation.
    /// </summary>
    public interface IStandardValueProvider
    {
        /// <summary>
        /// Besides returning the values, the implementer reports through operation how those values
        /// combine as a set.
        /// </summary>
        IEnumerable<String> GetStandardValues(Guid domainPropertyID, ref SetOperation operation);
        Boolean GetStandardValuesSupported(Guid domainPropertyID);
        Boolean GetStandardValuesExclusive(Guid domainPropertyID);
        Boolean ValidateString(Guid domainPropertyID, String sValue);
    }
}
