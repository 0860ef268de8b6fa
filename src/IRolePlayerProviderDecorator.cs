/*
 * Lets an element supply its own candidate elements for a role player selector.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System.Collections.Generic;
    using Microsoft.VisualStudio.Modeling;
    public interface IRolePlayerProviderDecorator
    {
        IList<ModelElement> GetRolePlayerCollection(DomainClassInfo rolePlayer);
    }
}
