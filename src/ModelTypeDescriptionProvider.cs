using System;
using Microsoft.VisualStudio.Modeling;
using System.ComponentModel;
using Microsoft.VisualStudio.Modeling.Design;
using System.Collections.Generic;
using System.Reflection;

namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    public class ModelTypeDescriptionProvider : ElementTypeDescriptionProvider
    {
        public ModelTypeDescriptionProvider()
            : base()
        { }

        /// <summary>
        /// The decorator interfaces take precedence. A type that also carries PropertyBehavior
        /// attributes still gets AdvancedModelTypeDescriptor.
        /// </summary>
        protected override ElementTypeDescriptor CreateTypeDescriptor(ICustomTypeDescriptor parent, ModelElement element)
        {
            ElementTypeDescriptor oType = null;
            if (element == null)
            {
                throw new ArgumentNullException("element", "The model element instance should not be null");
            }

            if (IsPropertyDecorator(element.GetType()))
            {
                oType = new AdvancedModelTypeDescriptor(element);
            }
            else if (HasBehaviorAttributes(element.GetType()))
            {
                oType = new ModelTypeDescriptor(element);
            }
            else
            {
                oType = base.CreateTypeDescriptor(parent, element);
            }
            return oType;
        }

        /// <summary>
        /// Registers every type in T's assembly. GetTypes throws ReflectionTypeLoadException if
        /// some type cannot load.
        /// </summary>
        public static void RegisterProvider<T>() where T : ModelElement
        {
            Assembly oElementAssembly = typeof(T).Assembly;
            if (oElementAssembly != null)
            {
                RegisterProvider(oElementAssembly.GetTypes());
            }
            oElementAssembly = null;
        }

        public static void RegisterProvider(IEnumerable<Type> colTypes)
        {
            if (colTypes != null)
            {
                foreach (Type type in colTypes)
                {
                    RegisterProvider(type);
                }
            }
        }

        /// <summary>
        /// Ignores null, ModelElement itself and non-element types. Element types without
        /// attributes or interfaces still get the plain provider.
        /// </summary>
        public static void RegisterProvider(Type type)
        {
            if (type != null && type.IsSubclassOf(typeof(ModelElement)))
            {
                if (HasBehaviorAttributes(type) || IsPropertyDecorator(type))
                {
                    TypeDescriptor.AddProvider(new ModelTypeDescriptionProvider(), type);
                }
                else
                {
                    TypeDescriptor.AddProvider(new ElementTypeDescriptionProvider(), type);
                }
            }
        }

        static bool HasBehaviorAttributes(Type type)
        {
            bool hasAttributes = false;
            // The true argument counts attributes inherited from base classes.
            object[] oAttributes = type.GetCustomAttributes(typeof(PropertyBehaviorAttribute), true);
            hasAttributes = oAttributes != null && oAttributes.Length > 0;
            oAttributes = null;
            return hasAttributes;
        }

        static bool IsPropertyDecorator(Type type)
        {
            bool hasInterface = false;
            // Includes interfaces implemented by base classes.
            Type[] oTypes = type.GetInterfaces();
            if (oTypes != null && oTypes.Length > 0)
            {
                foreach (Type oType in oTypes)
                {
                    if (oType.Equals(typeof(IPropertyVisibilityDecorator)) || oType.Equals(typeof(IRolePlayerVisibilityDecorator)) || oType.Equals(typeof(IRolePlayerProviderDecorator)))
                    {
                        hasInterface = true;
                        break;
                    }
                }
            }
            oTypes = null;
            return hasInterface;
        }
    }
}
