// Stand-in for the Visual Studio Properties window: the merged row shown for a property of several selected
// elements, holding one descriptor per element in its field 'descriptors'.
namespace PropertiesWindow
{
    using System;
    using System.ComponentModel;
    using System.Linq;

    public sealed class MergedRowDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor[] descriptors;

        public MergedRowDescriptor(PropertyDescriptor[] descriptors)
            : base(descriptors[0])
        {
            this.descriptors = descriptors;
        }

        public override Type ComponentType => this.descriptors[0].ComponentType;

        public override bool IsReadOnly => this.descriptors.Any(descriptor => descriptor.IsReadOnly);

        public override Type PropertyType => this.descriptors[0].PropertyType;

        public override bool CanResetValue(object component) => false;

        /// <param name="component">The selected elements, in the order of the descriptors.</param>
        public override object GetValue(object component)
        {
            object[] values = this.descriptors.Select((descriptor, index) => descriptor.GetValue(((object[])component)[index])).Distinct().ToArray();
            return values.Length == 1 ? values[0] : null;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            for (int index = 0; index < this.descriptors.Length; index++)
            {
                this.descriptors[index].SetValue(((object[])component)[index], value);
            }
        }

        public override bool ShouldSerializeValue(object component) => false;
    }
}
