using Microsoft.VisualStudio.Modeling;
using System;
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    /// <summary>
    ///  Represents an attribute class which exposes the behavior of a property
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PropertyBehaviorAttribute : Attribute
    {
        /// <summary>
        ///  The behavior of the property targeted by this attribute
        /// </summary>
        public DisplayMode DisplayMode
        {
            get;
            private set;
        }
        /// <summary>
        /// Represents the name of the property whose value controls the behavior of the current property
        /// </summary>
        public string DependantName
        {
            get;
            private set;
        }

        /// <summary>
        /// Represents the value of the property whose name equals to that of the DependantName
        /// </summary>
        public object DependentValue
        {
            get;
            private set;
        }

        /// <summary>
        /// The name of the property targeted by this attribute
        /// </summary>
        public string PropertyName
        {
            get;
            private set;
        }

        /// <summary>
        ///  Represents the parameterized constructor used by consumers to decorate elements/properties
        /// </summary>
        /// <param name="sPropertyName">The name of the property which is targeted by this attribute</param>
        /// <param name="displayMode">The behavior of the targeted element</param>
        /// <param name="sDependantPropertyName">The name of the property whose value the current property depends on</param>
        /// <param name="oDependantValue">The value of the property whose name is represented by DependantName</param>
        public PropertyBehaviorAttribute(string sPropertyName, DisplayMode displayMode, string sDependantPropertyName, object oDependantValue)
        {
            // No argument is checked. A null property name or dependant name makes CompareProperty
            // or CompareDependency throw.
            this.PropertyName = sPropertyName;
            this.DisplayMode = displayMode;
            this.DependantName = sDependantPropertyName;
            this.DependentValue = oDependantValue;
        }

        /// <summary>
        /// Validates whether the property recieved matches the property the current attribute targets
        /// </summary>
        /// <param name="oPropertyInfo">The property whose name is to be matched with the one targeted by current attribute</param>
        /// <returns>true: match successful; false: match unsuccessful;</returns>
        public bool CompareProperty(DomainPropertyInfo oPropertyInfo)
        {
            // Matches the Id in Guid.ToString form (lowercase, hyphenated) or the Name. Both
            // comparisons are ordinal and case-sensitive, so "note" does not match Note.
            return PropertyName.Equals(oPropertyInfo.Id.ToString()) || PropertyName.Equals(oPropertyInfo.Name);
        }

        /// <summary>
        ///  Compares the value of the property with the property navigated in the parameter & recieved
        /// </summary>
        /// <param name="oPropertyInfo">The property whose name is to be matched with the one passed in the parameter</param>
        /// <param name="oSelectedElement">It is from this model element that a property is retrieved and compared</param>
        /// <returns>true: match successful; false: match unsuccessful;</returns>
        public bool CompareDependency(DomainPropertyInfo oPropertyInfo, ModelElement oSelectedElement)
        {
            // True only when the named property holds DependentValue by object.Equals. Boxed
            // values compare by type and value, so an int 1 does not equal a long 1 and "Secret"
            // does not equal "secret". A null DependentValue matches a null value.
            return (DependantName.Equals(oPropertyInfo.Id.ToString()) || DependantName.Equals(oPropertyInfo.Name))
                    && object.Equals(oPropertyInfo.GetValue(oSelectedElement), DependentValue);
        }
    }
}
