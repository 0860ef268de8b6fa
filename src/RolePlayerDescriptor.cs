/*
 * Provides a role player property descriptor whose list of selectable elements comes from the
 * source element when that element implements IRolePlayerProviderDecorator.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System;
    using System.Collections.Generic;

    using Microsoft.VisualStudio.Modeling;
    using Microsoft.VisualStudio.Modeling.Design;
    public class RolePlayerDescriptor : RolePlayerPropertyDescriptor
    {
        private IRolePlayerProviderDecorator RolePlayerDecorator { get; set; }

        public RolePlayerDescriptor(
            ModelElement sourcePlayer, 
            DomainRoleInfo domainRole, 
            Attribute[] sourceDomainRoleInfoAttributes) 
            :base(sourcePlayer, domainRole, sourceDomainRoleInfoAttributes)
        {
            if(sourcePlayer is IRolePlayerProviderDecorator)
            {
                this.RolePlayerDecorator = sourcePlayer as IRolePlayerProviderDecorator;
            }
        }
        
        /// <summary>
        /// The source element's provider takes precedence. Without one, the elements of the role
        /// player class are taken from the store's element directory, and with no role player class
        /// an empty list is returned.
        /// </summary>
        public override IList<ModelElement> ElementList
        {
            get
            {
                if(this.RolePlayerDecorator != null)
                {
                    return this.RolePlayerDecorator.GetRolePlayerCollection(this.DomainRoleInfo.RolePlayer);
                }

                if(this.DomainRoleInfo.RolePlayer != null)
                {
                    return this.Store.ElementDirectory.FindElements(this.DomainRoleInfo.RolePlayer, true);
                }

                return new List<ModelElement>();
            }
        }
    }
}
