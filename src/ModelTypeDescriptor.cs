/*
 * Builds the property list shown for a selected model element, hiding, locking or re-exposing
 * domain properties according to the PropertyBehaviorAttribute instances declared on the element's
 * class. The constructor caches the element, its domain properties and those attributes. Each
 * GetProperties call starts from the base descriptors and, for every domain property an attribute
 * targets, asks GetPropertyMode whether that attribute's dependency condition currently holds. The
 * strongest resulting mode wins, in the order Hidden, ReadOnly, Editable, Default.
 * CreateDescriptor then replaces the base descriptor with one carrying matching attributes, or
 * drops it for Hidden. Because conditions read live property values, the list is rebuilt on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Design;

namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    public sealed class ModelTypeDescriptor : ElementTypeDescriptor
    {
        /// <summary>
        /// The lock object is taken only by the parameterless GetProperties overload.
        /// </summary>
        object syncRoot = new object();
        /// <summary>
        /// Overwritten with the base descriptors at the start of each GetProperties(Attribute[])
        /// call.
        /// </summary>
        PropertyDescriptorCollection DefaultDescriptors
        {
            get;
            set;
        }

        List<DomainPropertyInfo> DomainProperties
        {
            get;
            set;
        }

        List<PropertyBehaviorAttribute> PropertyBehaviors
        {
            get;
            set;
        }

        ModelElement ModelElement
        {
            get;
            set;
        }

        /// <summary>
        /// Paramterized constructor which recieves a model element as parameter
        /// </summary>
        public ModelTypeDescriptor(ModelElement selectedElement)
            : base(selectedElement)
        {
            object[] oBehaviors = null;
            if (selectedElement == null)
            {
                throw new ArgumentNullException();
            }

            // get model element
            this.ModelElement = selectedElement;

            // get domain properties
            DomainProperties = ModelElement.GetDomainClass().AllDomainProperties.ToList();

            // get property behaviors
            PropertyBehaviors = new List<PropertyBehaviorAttribute>();
            // With inherit set to true, attributes declared on base classes of the element's type
            // also apply.
            oBehaviors = ModelElement.GetType().GetCustomAttributes(typeof(PropertyBehaviorAttribute), true);
            if (oBehaviors != null && oBehaviors.Length > 0)
            {
                foreach (PropertyBehaviorAttribute oBehavior in oBehaviors)
                {
                    PropertyBehaviors.Add(oBehavior);
                }
            }
            oBehaviors = null;
        }

        /// <summary>
        /// This is the core method, invoked by the browser to interpret which
        /// property has to be displayed, hidden or displayed as readonly
        /// </summary>
        /// <returns>Hidden/Readonly/Editable or Default modes</returns>
        public override PropertyDescriptorCollection GetProperties()
        {
            lock (syncRoot)
            {
                return GetProperties(new Attribute[] { });
            }
        }

        /// <summary>
        ///  Builds the descriptor collection based on the visibility attributes specified
        /// </summary>
        public override PropertyDescriptorCollection
            GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection Descriptors = null;

            List<PropertyBehaviorAttribute> colAttributesCache = null;
            List<PropertyBehaviorAttribute> oBehaviors = null;

            // Returns the unmodified base list when there is no element, no behavior attribute or
            // no domain property to act on.
            DefaultDescriptors = base.GetProperties(attributes);
            if (ModelElement == null || PropertyBehaviors == null || PropertyBehaviors.Count <= 0 ||
                DomainProperties == null || DomainProperties.Count <= 0)
            {
                return DefaultDescriptors;
            }

            // Works on a copy so that descriptors can be removed or replaced without altering
            // DefaultDescriptors, which is still searched below.
            Descriptors = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor oDescriptor in DefaultDescriptors)
            {
                Descriptors.Add(oDescriptor);
            }

            //Move the behaviors to a locally accessible List so that changing the behavior accessed in the below for loop
            // does not throw an exception
            colAttributesCache = new List<PropertyBehaviorAttribute>();
            // Behaviors are removed from this copy once evaluated, so a behavior is applied to at
            // most one domain property per call.
            foreach (PropertyBehaviorAttribute oAttribute in PropertyBehaviors)
            {
                colAttributesCache.Add(oAttribute);
            }

            for (int iDomain = 0; iDomain < DomainProperties.Count; iDomain++)
            {
                if (colAttributesCache != null && colAttributesCache.Count < 0)
                {
                    break;
                }

                oBehaviors = new List<PropertyBehaviorAttribute>();
                DomainPropertyInfo oPropertyInfo = DomainProperties[iDomain];

                //Store all the behaviors that pointing to the current property
                for (int iBehavior = 0; iBehavior < colAttributesCache.Count; iBehavior++)
                {
                    var oBehavior = colAttributesCache[iBehavior];
                    // CompareProperty matches the attribute's PropertyName against either the
                    // property's Id string or its Name.
                    if (oBehavior != null && oPropertyInfo != null && oBehavior.CompareProperty(oPropertyInfo))
                    {
                        oBehaviors.Add(oBehavior);
                    }
                    oBehavior = null;
                }

                // If the current property has been targeted by a behavior
                if (oBehaviors != null && oBehaviors.Count > 0)
                {
                    int iHidden = 0;
                    int iReadOnly = 0;
                    int iEditable = 0;
                    int iDefault = 0;
                    DisplayMode displayMode = DisplayMode.Default;

                    // Stops at the first behavior whose condition yields Hidden, since Hidden
                    // outranks every other mode.
                    for (int iBehavior = 0; iBehavior < oBehaviors.Count; iBehavior++)
                    {
                        PropertyBehaviorAttribute oBehavior = oBehaviors[iBehavior];
                        if (oBehavior != null && oPropertyInfo != null)
                        {
                            // higher priority to hide state
                            displayMode = GetPropertyMode(oBehavior);
                            if (displayMode == DisplayMode.Hidden)
                            {
                                iHidden++;
                                break;
                            }

                            if (displayMode == DisplayMode.ReadOnly)
                            {
                                iReadOnly++;
                            }
                            else if (displayMode == DisplayMode.Editable)
                            {
                                iEditable++;
                            }
                            else if (displayMode == DisplayMode.Default)
                            {
                                iDefault++;
                            }

                            // No need of checking this behavior again; So instead of
                            //  initialize a copy of behaviors, we cache the attributes
                            //  those are being accessed here
                            if (colAttributesCache.Contains(oBehavior))
                            {
                                colAttributesCache.Remove(oBehavior);
                            }
                        }
                        oBehavior = null;
                    }

                    // Resolves the property's mode by priority; for example, one ReadOnly and two
                    // Editable results give ReadOnly. All of the property's behaviors are dropped
                    // from the cache when Hidden wins, because the loop above may have stopped
                    // before removing them.
                    if (iHidden > 0)
                    {
                        displayMode = DisplayMode.Hidden;
                        foreach (PropertyBehaviorAttribute oBehavior in oBehaviors)
                        {
                            if (colAttributesCache.Contains(oBehavior))
                            {
                                colAttributesCache.Remove(oBehavior);
                            }
                        }
                    }
                    else if (iReadOnly > 0)
                    {
                        displayMode = DisplayMode.ReadOnly;
                    }
                    else if (iEditable > 0)
                    {
                        displayMode = DisplayMode.Editable;
                    }
                    else
                    {
                        displayMode = DisplayMode.Default;
                    }

                    // Default leaves the base descriptor in place; any other mode removes it,
                    // found by name ignoring case. The descriptor is then replaced by the one from
                    // CreateDescriptor, which is null for Hidden, so a hidden property is simply
                    // left out.
                    if (displayMode != DisplayMode.Default)
                    {
                        PropertyDescriptor oDescriptor = DefaultDescriptors.Find(oPropertyInfo.Name, true);
                        if (oDescriptor != null && Descriptors.Contains(oDescriptor))
                        {
                            Descriptors.Remove(oDescriptor);
                        }

                        oDescriptor = CreateDescriptor(oPropertyInfo, displayMode);
                        if (oDescriptor != null)
                            Descriptors.Add(oDescriptor);
                    }

                    iHidden = iReadOnly = iEditable = iDefault = 0;
                    displayMode = DisplayMode.Editable;
                    oBehaviors.Clear();
                }
                oPropertyInfo = null;
            }

            if (colAttributesCache != null)
            {
                colAttributesCache.Clear();
            }

            if (oBehaviors != null)
            {
                oBehaviors.Clear();
            }

            colAttributesCache = null;
            oBehaviors = null;

            return Descriptors;
        }

        /// <summary>
        /// The result is either the behavior's own mode or Default. For example, a behavior
        /// ("Size", ReadOnly, "Kind", "Fixed") yields ReadOnly only while the element's Kind value
        /// equals "Fixed".
        /// </summary>
        DisplayMode GetPropertyMode(PropertyBehaviorAttribute oBehavior)
        {
            DisplayMode displayMode = DisplayMode.Default;
            int iHidden = 0;
            int iReadOnly = 0;
            int iEditable = 0;

            for (int iDomain = 0; iDomain < DomainProperties.Count; iDomain++)
            {
                DomainPropertyInfo oPropertyInfo = DomainProperties[iDomain];
                // CompareDependency uses object.Equals on the live value, so the declared
                // DependentValue must have the same type as the property value; a boxed 1 does not
                // equal "1".
                if (oBehavior.CompareDependency(oPropertyInfo, ModelElement))
                {
                    if (oBehavior.DisplayMode == DisplayMode.Hidden)
                    {
                        iHidden++;
                        break;
                    }
                    else if (oBehavior.DisplayMode == DisplayMode.ReadOnly)
                    {
                        iReadOnly++;
                    }
                    else if (oBehavior.DisplayMode == DisplayMode.Editable)
                    {
                        iEditable++;
                    }
                }
            }

            if (iHidden > 0)
            {
                displayMode = DisplayMode.Hidden;
            }
            else if (iReadOnly > 0)
            {
                displayMode = DisplayMode.ReadOnly;
            }
            else if (iEditable > 0)
            {
                displayMode = DisplayMode.Editable;
            }

            return displayMode;
        }

        /// <summary>
        /// Constructs a ElementPropertyDescriptor instance, based on the display mode passed!
        /// </summary>
        ElementPropertyDescriptor CreateDescriptor(DomainPropertyInfo oPropertyInfo, DisplayMode displayMode)
        {
            ElementPropertyDescriptor oDescr = null;
            object[] oAttributes = null;
            List<Attribute> colFilteredAttribs = null;

            // A hidden property gets no descriptor at all.
            if (displayMode == DisplayMode.Hidden)
            {
                return oDescr;
            }

            // Copies every attribute from the CLR property with the domain property's name and
            // type, including inherited ones, so the new descriptor keeps its category,
            // description and similar settings.
            oAttributes = this.ModelElement.GetType().GetProperty(oPropertyInfo.Name, oPropertyInfo.PropertyType).GetCustomAttributes(typeof(Attribute), true);
            colFilteredAttribs = new List<Attribute>();
            if (oAttributes != null && oAttributes.Length > 0)
            {
                foreach (Attribute oAttribute in oAttributes)
                {
                    // In any mode other than Default, declared ReadOnly and Browsable attributes
                    // are dropped so they cannot contradict the chosen mode. In ReadOnly mode,
                    // EditorAttribute is also dropped so no custom editor is offered.
                    if (displayMode == DisplayMode.Default || (!(oAttribute is ReadOnlyAttribute) && !(oAttribute is BrowsableAttribute) && !(displayMode == DisplayMode.ReadOnly && oAttribute is EditorAttribute)))
                    {
                        colFilteredAttribs.Add(oAttribute);
                    }
                }
            }

            if (displayMode == DisplayMode.ReadOnly)
            {
                colFilteredAttribs.Add(new ReadOnlyAttribute(true));
            }
            else if (displayMode == DisplayMode.Hidden)
            {
                colFilteredAttribs.Add(new BrowsableAttribute(false));
            }

            // The base type's CreatePropertyDescriptor builds the descriptor from the element, the
            // domain property and the filtered attribute array.
            oDescr = this.CreatePropertyDescriptor(this.ModelElement, oPropertyInfo, colFilteredAttribs.ToArray());
            colFilteredAttribs.Clear();
            colFilteredAttribs = null;
            return oDescr;
        }

        /// <summary>
        ///  Assigns the domain type of the selected element
        /// </summary>
        protected override Type ComponentType
        {
            // Reports the selected element's runtime type, or null when no element is held.
            get
            {
                if (ModelElement == null)
                    return null;
                return ModelElement.GetType();
            }
        }
    }
}
