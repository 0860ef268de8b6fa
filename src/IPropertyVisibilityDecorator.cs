/*
 * Defines the per-property display modes and the interface through which a model element reports a
 * mode for each domain property ID.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System;
    using System.Collections.Generic;

    public enum DisplayMode
    {
        Default,
        Editable,
        ReadOnly,
        Hidden,
    }
    public interface IPropertyVisibilityDecorator
    {
        IDictionary<Guid, DisplayMode> GetPropertyVisibilityModes(IEnumerable<Guid> colDomainProperties);
    }
}
