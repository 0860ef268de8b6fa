/*
 * Lets an element report a display mode for each role ID it is given.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System;
    using System.Collections.Generic;
    public interface IRolePlayerVisibilityDecorator
    {
        IDictionary<Guid, DisplayMode> GetRolePlayerVisibilityModes(IEnumerable<Guid> colDomainRoles);
    }
}
