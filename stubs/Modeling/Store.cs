// Stand-in for the Visual Studio Modeling SDK: a store that holds its elements in memory.
namespace Microsoft.VisualStudio.Modeling
{
    using System.Collections.Generic;
    using System.Linq;

    public sealed class Store
    {
        public ElementDirectory ElementDirectory { get; } = new ElementDirectory();
    }

    public sealed class ElementDirectory
    {
        private readonly List<ModelElement> elements = new List<ModelElement>();

        internal void Add(ModelElement element) => this.elements.Add(element);

        public IList<ModelElement> FindElements(DomainClassInfo domainClass, bool includeDerived) =>
            this.elements.Where(element => includeDerived
                ? domainClass.ImplementationClass.IsInstanceOfType(element)
                : element.GetType() == domainClass.ImplementationClass).ToList().AsReadOnly();
    }

    public abstract class ModelElement
    {
        protected ModelElement(Store store)
        {
            this.Store = store;
            store.ElementDirectory.Add(this);
        }

        public Store Store { get; }

        public DomainClassInfo GetDomainClass() => new DomainClassInfo(this.GetType());
    }

    /// <summary>The element that relationships derive from; its role properties hold the linked elements.</summary>
    public abstract class ElementLink : ModelElement
    {
        protected ElementLink(Store store) : base(store)
        {
        }
    }
}
