// Stand-in for the Visual Studio Properties window: the grid row that hands a property's converter its context.
namespace PropertiesWindow
{
    using System;
    using System.ComponentModel;

    public sealed class GridRow : ITypeDescriptorContext
    {
        /// <param name="instance">The selected element, or an array of them for a merged row.</param>
        public GridRow(object instance, PropertyDescriptor propertyDescriptor)
        {
            this.Instance = instance;
            this.PropertyDescriptor = propertyDescriptor;
        }

        public object Instance { get; }

        public PropertyDescriptor PropertyDescriptor { get; }

        public IContainer Container => null;

        public object GetService(Type serviceType) => null;

        public bool OnComponentChanging() => true;

        public void OnComponentChanged()
        {
        }
    }
}
