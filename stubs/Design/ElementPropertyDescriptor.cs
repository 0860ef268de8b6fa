// Stand-in for the Visual Studio Modeling SDK: the Properties window's rows for a domain property and a role player.
namespace Microsoft.VisualStudio.Modeling.Design
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>A domain property of its own element, whatever component the window passes in.</summary>
    public class ElementPropertyDescriptor : PropertyDescriptor
    {
        private readonly ModelElement element;

        public ElementPropertyDescriptor(ModelElement modelElement, DomainPropertyInfo domainProperty, Attribute[] attributes)
            : base(domainProperty.Name, attributes)
        {
            this.element = modelElement;
            this.DomainPropertyInfo = domainProperty;
        }

        public DomainPropertyInfo DomainPropertyInfo { get; }

        public override Type ComponentType => this.DomainPropertyInfo.PropertyInfo.DeclaringType;

        public override bool IsReadOnly => this.Attributes.Contains(ReadOnlyAttribute.Yes);

        public override Type PropertyType => this.DomainPropertyInfo.PropertyType;

        public override bool CanResetValue(object component) => false;

        public override object GetValue(object component) => this.DomainPropertyInfo.GetValue(this.element);

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value) => this.DomainPropertyInfo.PropertyInfo.SetValue(this.element, value);

        public override bool ShouldSerializeValue(object component) => false;
    }

    /// <summary>The element linked to the source player through a role, named after that role.</summary>
    public class RolePlayerPropertyDescriptor : PropertyDescriptor
    {
        private readonly ModelElement sourcePlayer;

        public RolePlayerPropertyDescriptor(ModelElement sourcePlayer, DomainRoleInfo domainRole, Attribute[] sourceDomainRoleInfoAttributes)
            : base(domainRole.Name, sourceDomainRoleInfoAttributes)
        {
            this.sourcePlayer = sourcePlayer;
            this.DomainRoleInfo = domainRole;
        }

        public DomainRoleInfo DomainRoleInfo { get; }

        public Store Store => this.sourcePlayer.Store;

        /// <summary>The candidates the window lists for this role.</summary>
        public virtual IList<ModelElement> ElementList => this.Store.ElementDirectory.FindElements(this.DomainRoleInfo.RolePlayer, true);

        private ElementLink Link => this.DomainRoleInfo.OppositeDomainRole.GetElementLinks<ElementLink>(this.sourcePlayer, true).FirstOrDefault();

        public override Type ComponentType => this.sourcePlayer.GetType();

        public override bool IsReadOnly => this.Attributes.Contains(ReadOnlyAttribute.Yes);

        public override Type PropertyType => this.DomainRoleInfo.LinkPropertyInfo.PropertyType;

        public override bool CanResetValue(object component) => false;

        public override object GetValue(object component) =>
            this.Link is ElementLink link ? this.DomainRoleInfo.LinkPropertyInfo.GetValue(link) : null;

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value) =>
            this.DomainRoleInfo.LinkPropertyInfo.SetValue(
                this.Link ?? throw new NotSupportedException("This stand-in re-points an existing link; it does not create one."), value);

        public override bool ShouldSerializeValue(object component) => false;
    }
}
