// Stand-in for the Visual Studio Modeling SDK: domain metadata, read by reflection from the CLR types.
namespace Microsoft.VisualStudio.Modeling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public sealed class DomainClassInfo
    {
        internal DomainClassInfo(Type implementationClass)
        {
            this.ImplementationClass = implementationClass;
        }

        internal Type ImplementationClass { get; }

        /// <summary>The properties with an id that are not roles.</summary>
        public IList<DomainPropertyInfo> AllDomainProperties =>
            this.ImplementationClass.GetProperties()
                .Where(property => property.IsDefined(typeof(DomainObjectIdAttribute), true) && !property.IsDefined(typeof(DomainRoleAttribute), true))
                .Select(property => new DomainPropertyInfo(property)).ToList().AsReadOnly();

        /// <summary>The roles, on the links of this class's assembly, that this class can play.</summary>
        public IList<DomainRoleInfo> AllDomainRolesPlayed =>
            this.ImplementationClass.Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(ElementLink)) && type.IsDefined(typeof(DomainRelationshipAttribute), true))
                .SelectMany(type => new DomainRelationshipInfo(type).DomainRoles)
                .Where(role => role.LinkPropertyInfo.PropertyType.IsAssignableFrom(this.ImplementationClass)).ToList().AsReadOnly();

        /// <summary>
        /// This stub picks the property whose CLR name is "Name". The real SDK returns whichever
        /// domain property is marked as the element name, whatever its name.
        /// </summary>
        public DomainPropertyInfo NameDomainProperty => this.AllDomainProperties.FirstOrDefault(property => property.Name == "Name");
    }

    public sealed class DomainPropertyInfo
    {
        internal DomainPropertyInfo(PropertyInfo propertyInfo)
        {
            this.PropertyInfo = propertyInfo;
        }

        public Guid Id => this.PropertyInfo.GetCustomAttribute<DomainObjectIdAttribute>(true).Id;

        public string Name => this.PropertyInfo.Name;

        public PropertyInfo PropertyInfo { get; }

        public Type PropertyType => this.PropertyInfo.PropertyType;

        public object GetValue(ModelElement element) => this.PropertyInfo.GetValue(element);
    }

    public sealed class DomainRelationshipInfo
    {
        internal DomainRelationshipInfo(Type implementationClass)
        {
            DomainRelationshipAttribute relationship = implementationClass.GetCustomAttribute<DomainRelationshipAttribute>(true);
            this.IsEmbedding = relationship.IsEmbedding;
            this.AllowsDuplicates = relationship.AllowsDuplicates;
            this.ImplementationClass = implementationClass;
            this.DomainRoles = implementationClass.GetProperties()
                .Where(property => property.IsDefined(typeof(DomainRoleAttribute), true))
                .Select(property => new DomainRoleInfo(this, property)).ToList().AsReadOnly();
        }

        public bool IsEmbedding { get; }

        public bool AllowsDuplicates { get; }

        internal Type ImplementationClass { get; }

        internal IList<DomainRoleInfo> DomainRoles { get; }
    }

    public sealed class DomainRoleInfo
    {
        private readonly DomainRoleAttribute role;

        internal DomainRoleInfo(DomainRelationshipInfo relationship, PropertyInfo linkPropertyInfo)
        {
            this.DomainRelationship = relationship;
            this.LinkPropertyInfo = linkPropertyInfo;
            this.role = linkPropertyInfo.GetCustomAttribute<DomainRoleAttribute>(true);
        }

        public Guid Id => this.LinkPropertyInfo.GetCustomAttribute<DomainObjectIdAttribute>(true).Id;

        public string Name => this.LinkPropertyInfo.Name;

        public PropertyInfo LinkPropertyInfo { get; }

        public DomainClassInfo RolePlayer => new DomainClassInfo(this.LinkPropertyInfo.PropertyType);

        public DomainRoleInfo OppositeDomainRole => this.DomainRelationship.DomainRoles.First(other => other != this);

        public Multiplicity Multiplicity => this.role.Multiplicity;

        public bool IsEmbedding => this.role.IsEmbedding;

        public DomainRelationshipInfo DomainRelationship { get; }

        /// <summary>The store's links of this relationship in which this role holds the element.</summary>
        public IList<T> GetElementLinks<T>(ModelElement element, bool includeDerivedRelationships) where T : ElementLink =>
            element.Store.ElementDirectory.FindElements(new DomainClassInfo(this.DomainRelationship.ImplementationClass), includeDerivedRelationships)
                .OfType<T>().Where(link => this.LinkPropertyInfo.GetValue(link) == element).ToList().AsReadOnly();
    }
}
