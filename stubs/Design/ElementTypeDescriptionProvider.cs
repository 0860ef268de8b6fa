// Stand-in for the Visual Studio Modeling SDK: the provider and descriptor that show a model element's
// domain properties and role players in the Properties window.
namespace Microsoft.VisualStudio.Modeling.Design
{
    using System;
    using System.ComponentModel;

    public class ElementTypeDescriptionProvider : TypeDescriptionProvider
    {
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            ICustomTypeDescriptor parent = base.GetTypeDescriptor(objectType, instance);
            return instance is ModelElement element ? this.CreateTypeDescriptor(parent, element) : parent;
        }

        protected virtual ElementTypeDescriptor CreateTypeDescriptor(ICustomTypeDescriptor parent, ModelElement element) =>
            new ElementTypeDescriptor(element);
    }

    public class ElementTypeDescriptor : CustomTypeDescriptor
    {
        private ModelElement selectedElement;

        public ElementTypeDescriptor(ModelElement selectedElement)
        {
            this.selectedElement = selectedElement;
        }

        protected virtual Type ComponentType => this.selectedElement?.GetType();

        public override PropertyDescriptorCollection GetProperties() => this.GetProperties(null);

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptor defaultPropertyDescriptor = null;
            return this.GetDisplayProperties(this.selectedElement, ref defaultPropertyDescriptor);
        }

        /// <summary>One descriptor per domain property, and one per single role player whose class has a Name.</summary>
        protected PropertyDescriptorCollection GetDisplayProperties(ModelElement presentationElement, ref PropertyDescriptor defaultPropertyDescriptor)
        {
            PropertyDescriptorCollection descriptors = new PropertyDescriptorCollection(null);
            DomainClassInfo domainClass = presentationElement.GetDomainClass();

            foreach (DomainPropertyInfo domainProperty in domainClass.AllDomainProperties)
            {
                descriptors.Add(this.CreatePropertyDescriptor(presentationElement, domainProperty,
                    Attribute.GetCustomAttributes(domainProperty.PropertyInfo, true)));
            }

            if (this.IncludeOppositeRolePlayerProperties(presentationElement))
            {
                foreach (DomainRoleInfo domainRole in domainClass.AllDomainRolesPlayed)
                {
                    if ((domainRole.Multiplicity == Multiplicity.One || domainRole.Multiplicity == Multiplicity.ZeroOne)
                        && domainRole.OppositeDomainRole.RolePlayer.NameDomainProperty != null
                        && this.ShouldCreateRolePlayerPropertyDescriptor(presentationElement, domainRole))
                    {
                        descriptors.Add(new RolePlayerPropertyDescriptor(presentationElement, domainRole.OppositeDomainRole,
                            Attribute.GetCustomAttributes(domainRole.LinkPropertyInfo, true)));
                    }
                }
            }

            return descriptors;
        }

        protected virtual ElementPropertyDescriptor CreatePropertyDescriptor(ModelElement modelElement, DomainPropertyInfo domainProperty, Attribute[] attributes) =>
            new ElementPropertyDescriptor(modelElement, domainProperty, attributes);

        protected virtual bool IncludeOppositeRolePlayerProperties(ModelElement element) => true;

        protected virtual bool ShouldCreateRolePlayerPropertyDescriptor(ModelElement sourceRolePlayer, DomainRoleInfo sourceRole) => true;

        protected virtual bool IncludeEmbeddingRelationshipProperties(ModelElement embeddedElement) => true;
    }
}
