/*
 * Builds the property grid entries for a DSL model element and lets the element choose, for each
 * domain property and each role, whether the entry uses the default, editable, read-only or hidden
 * mode. The constructor gathers the element's domain property IDs and the IDs of eligible
 * single-valued roles. GetProperties asks the element's decorator interfaces for a DisplayMode per
 * ID, or uses Default when the element does not implement them. Default entries come from the
 * cached base descriptors, other modes get rebuilt descriptors with adjusted attributes, and
 * hidden entries are dropped.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;

    using Microsoft.VisualStudio.Modeling;
    using Microsoft.VisualStudio.Modeling.Design;
    public sealed class AdvancedModelTypeDescriptor : ElementTypeDescriptor
    {
        /// <summary>
        /// Because the lock object is static, GetProperties() serializes calls across every
        /// instance of this descriptor, not per element.
        /// </summary>
        private static object syncRoot = new object();

        private List<DomainPropertyInfo> DomainProperties { get; set; }
        /// <summary>
        /// These IDs are passed to the property decorator. Null entries and Guid.Empty are dropped
        /// and duplicates are removed, so this list can be shorter than DomainProperties.
        /// </summary>
        private List<Guid> DomainPropertyIDCollection { get; set; }
        private List<DomainRoleInfo> DomainRolePlayers { get; set; }
        private List<Guid> DomainRolePlayerIDCollection { get; set; }
        /// <summary>
        /// Holds the base display properties, filled on the first decorated GetProperties call and
        /// reused afterwards as the source of every Default entry.
        /// </summary>
        private PropertyDescriptorCollection DefaultDescriptors { get; set; }
        /// <summary>
        /// Reads and writes the base class's private field selectedElement by reflection. The
        /// getter yields null if the field is not found or does not hold a ModelElement.
        /// </summary>
        public ModelElement ModelElement
        {
            get => this.GetFieldValue("selectedElement") as ModelElement;
            internal set=> this.SetFieldValue("selectedElement", value);
        }
        /// <summary>
        /// The element must be non-null, because its domain class is read at once. The collections
        /// built here stay fixed for the life of the descriptor.
        /// </summary>
        public AdvancedModelTypeDescriptor(ModelElement selectedElement) : 
            base(selectedElement)
        {
            this.DomainProperties = this.ModelElement.GetDomainClass().AllDomainProperties.ToList();

            this.DomainPropertyIDCollection = this.DomainProperties.Where(propertyInfo => propertyInfo != null && !propertyInfo.Id.Equals(Guid.Empty))
                .Select(propertyInfo => propertyInfo.Id).Distinct().ToList();

            this.DomainRolePlayers = this.ModelElement.GetDomainClass().AllDomainRolesPlayed.ToList();
            this.DomainRolePlayerIDCollection = new List<Guid>();

            bool includeOppositeProperties = IncludeOppositeRolePlayerProperties(this.ModelElement);
            DomainRoleInfo oppositeDomainRole;

            // A role's ID is kept only when all of these hold: opposite role player properties are
            // enabled for the element, the multiplicity is ZeroOne or One, the opposite player
            // class has a name property, the ID is new, and the base class agrees to create a role
            // player descriptor. A role with multiplicity Many is therefore never mapped and can
            // appear only through the default descriptors.
            foreach (DomainRoleInfo domainRole in this.DomainRolePlayers)
            {
                if(includeOppositeProperties)
                if(domainRole.Multiplicity == Multiplicity.ZeroOne || domainRole.Multiplicity == Multiplicity.One)
                {
                    oppositeDomainRole = domainRole.OppositeDomainRole;

                    if(oppositeDomainRole.RolePlayer.NameDomainProperty != null)
                    if(!DomainRolePlayerIDCollection.Contains(domainRole.Id))
                    if (ShouldCreateRolePlayerPropertyDescriptor(this.ModelElement, domainRole))
                    {
                        this.DomainRolePlayerIDCollection.Add(domainRole.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates with an empty attribute filter while holding the static lock.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection descriptors;

            lock (syncRoot)
            {
                descriptors = this.GetProperties(new Attribute[] { });
            }

            return descriptors;
        }
        /// <summary>
        /// An element that implements none of the three decorator interfaces gets the base display
        /// properties unchanged. Otherwise a fresh collection is filled with domain property
        /// entries first, then role entries.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection updatedDescriptorCollection = null;
            IPropertyVisibilityDecorator propertyVisibilityDecorator = null;
            IDictionary<Guid, DisplayMode> visibilityMap = null;

            PropertyDescriptor unresolvedDomainProperty = null;

            if (!(this.ModelElement is IPropertyVisibilityDecorator) &&
                !(this.ModelElement is IRolePlayerVisibilityDecorator) &&
                !(this.ModelElement is IRolePlayerProviderDecorator))
            {
                return this.GetDisplayProperties(this.ModelElement, ref unresolvedDomainProperty);
            }

            updatedDescriptorCollection = new PropertyDescriptorCollection(null);

            if (this.DefaultDescriptors == null || this.DefaultDescriptors.Count < 0)
            {
                unresolvedDomainProperty = null;
                this.DefaultDescriptors = this.GetDisplayProperties(this.ModelElement, ref unresolvedDomainProperty);
                unresolvedDomainProperty = null;
            }

            if (this.ModelElement is IPropertyVisibilityDecorator)
            {
                propertyVisibilityDecorator = this.ModelElement as IPropertyVisibilityDecorator;

                // GetUpdatedDomainPropertyDescriptors indexes this map for every entry of
                // DomainProperties, so the decorator must return a mode for each of those IDs or
                // the lookup throws.
                visibilityMap = propertyVisibilityDecorator.GetPropertyVisibilityModes(this.DomainPropertyIDCollection);

                this.SetFieldValue("selectedElement", this.ModelElement);
            }
            else
            {
                visibilityMap = new Dictionary<Guid, DisplayMode>();

                // Without a property decorator, each collected ID maps to Default, so each
                // property comes from the cached base descriptors.
                foreach (Guid domainPropertyID in this.DomainPropertyIDCollection)
                {
                    if(!visibilityMap.ContainsKey(domainPropertyID))
                    {
                        visibilityMap.Add(domainPropertyID, DisplayMode.Default);
                    }
                }
            }

            this.GetUpdatedDomainPropertyDescriptors(ref updatedDescriptorCollection, ref visibilityMap);
            visibilityMap = null;

            // If the role decorator's map leaves out a role, that role falls back to the base
            // descriptor found by the opposite role's name.
            if(this.ModelElement is IRolePlayerVisibilityDecorator)
            {
                visibilityMap = (this.ModelElement as IRolePlayerVisibilityDecorator).GetRolePlayerVisibilityModes(this.DomainRolePlayerIDCollection);
            }
            else
            {
                visibilityMap = new Dictionary<Guid, DisplayMode>();

                foreach (Guid domainRoleID in this.DomainRolePlayerIDCollection)
                {
                    if (!visibilityMap.ContainsKey(domainRoleID))
                    {
                        visibilityMap.Add(domainRoleID, DisplayMode.Default);
                    }
                }
            }

            this.GetUpdatedDomainRoleDescriptors(ref updatedDescriptorCollection, ref visibilityMap);

            propertyVisibilityDecorator = null;
            visibilityMap = null;
            unresolvedDomainProperty = null;

            return updatedDescriptorCollection;
        }

        /// <summary>
        /// Appends one entry per role the element plays. When enabled, it also appends the
        /// properties of the link that embeds the element. Returns only the number added by this
        /// call; for example, starting at 5 entries and adding 2 role entries and 3 link properties
        /// returns 5.
        /// </summary>
        private int GetUpdatedDomainRoleDescriptors(
            ref PropertyDescriptorCollection colUpdatedDescriptors, 
            ref IDictionary<Guid, DisplayMode> visibilityMap)
        {
            PropertyDescriptor propertyDescriptor = null;
            bool includeEmbeddingProperties = false;
            int originalCount = 0;

            includeEmbeddingProperties = IncludeEmbeddingRelationshipProperties(this.ModelElement);

            originalCount = colUpdatedDescriptors.Count;

            foreach(DomainRoleInfo domainRole in this.DomainRolePlayers)
            {
                // A mapped role gets a RolePlayerDescriptor, which is null when Hidden. An
                // unmapped role, including one the constructor filtered out, reuses the default
                // descriptor named after the opposite role, matched ignoring case.
                if (visibilityMap.ContainsKey(domainRole.Id))
                {
                    propertyDescriptor = this.CreateRolePlayerPropertyDescriptor(domainRole, visibilityMap[domainRole.Id]);
                }
                else
                {
                    propertyDescriptor = 
                        this.DefaultDescriptors.Find(domainRole.OppositeDomainRole.Name, true);
                }

                if (propertyDescriptor != null)
                {
                    colUpdatedDescriptors.Add(propertyDescriptor);
                }

                // This applies only when the element is the embedded child of a relationship that
                // allows no duplicates, meaning its own role is not the embedding one. In that
                // case the properties of the first such link are listed with the element's own.
                if(includeEmbeddingProperties)
                if(domainRole.DomainRelationship.IsEmbedding)
                if(!domainRole.DomainRelationship.AllowsDuplicates && !domainRole.IsEmbedding)
                {
                    ElementLink embeddingRelationship = domainRole.GetElementLinks<ElementLink>(this.ModelElement, true).FirstOrDefault();

                    if(embeddingRelationship != null)
                    {
                        PropertyDescriptorCollection relationshipProperties = 
                            TypeDescriptor.GetProperties(embeddingRelationship);

                        foreach (PropertyDescriptor relationshipProperty in relationshipProperties)
                        {
                            if (relationshipProperty != null)
                            {
                                colUpdatedDescriptors.Add(relationshipProperty);
                            }
                        }
                    }
                }
            }

            return colUpdatedDescriptors.Count - originalCount;
        }
        /// <summary>
        /// Adds descriptors in DomainProperties order and returns the total count of the
        /// collection, which equals the number added here because GetProperties passes an empty
        /// collection.
        /// </summary>
        private int GetUpdatedDomainPropertyDescriptors(
            ref PropertyDescriptorCollection colUpdatedDescriptors, 
            ref IDictionary<Guid, DisplayMode> visibilityMap)
        {
            PropertyDescriptor propertyDescriptor = null;

            foreach(DomainPropertyInfo domainPropertyInfo in this.DomainProperties)
            {
                // In Default mode the cached base descriptor is found by name, ignoring case. Any
                // other mode builds a new descriptor, which is null for Hidden, so that property
                // disappears.
                if (visibilityMap[domainPropertyInfo.Id].Equals(DisplayMode.Default))
                {
                    propertyDescriptor = this.DefaultDescriptors.Find(domainPropertyInfo.Name, true);
                }
                else
                {
                    propertyDescriptor = 
                        this.CreatePropertyDescriptor(domainPropertyInfo, visibilityMap[domainPropertyInfo.Id]);
                }

                if(propertyDescriptor != null )
                {
                    colUpdatedDescriptors.Add(propertyDescriptor);
                }

                propertyDescriptor = null;
            }

            return colUpdatedDescriptors.Count;
        }

        /// <summary>
        /// Hidden yields null, so the caller leaves the property out. Other modes go through the
        /// base factory with the attribute list rewritten for that mode.
        /// </summary>
        private ElementPropertyDescriptor CreatePropertyDescriptor(DomainPropertyInfo oPropertyInfo, DisplayMode displayMode)
        {
            if(displayMode != DisplayMode.Hidden)
            {
                return this.CreatePropertyDescriptor(this.ModelElement, oPropertyInfo,
                       this.GetCustomAttributes(oPropertyInfo.PropertyInfo, displayMode).ToArray());
            }

            return null;
        }

        /// <summary>
        /// The descriptor receives the opposite role, but its attributes come from the link
        /// property of the role being played.
        /// </summary>
        private RolePlayerPropertyDescriptor CreateRolePlayerPropertyDescriptor(DomainRoleInfo sourceRoleInfo, DisplayMode displayMode)
        {
            if (displayMode != DisplayMode.Hidden)
            {
                return new RolePlayerDescriptor(
                    this.ModelElement,
                    sourceRoleInfo.OppositeDomainRole,
                    this.GetCustomAttributes(sourceRoleInfo.LinkPropertyInfo, displayMode).ToArray());
            }

            return null;
        }

        /// <summary>
        /// Copies the property's inherited attributes and rewrites them for the mode. Default keeps
        /// all of them and adds nothing. Editable drops ReadOnly and Browsable attributes. ReadOnly
        /// also drops EditorAttribute and then adds ReadOnly(true). Hidden drops ReadOnly and
        /// Browsable and adds Browsable(false). For example, ReadOnly on a property with
        /// Browsable(false), an Editor and a Description returns Description plus ReadOnly(true).
        /// </summary>
        private List<Attribute> GetCustomAttributes(PropertyInfo oPropertyInfo, DisplayMode displayMode)
        {
            object[] customAttributes = null;
            List<Attribute> modifiedAttributeList = null;

            customAttributes = oPropertyInfo.GetCustomAttributes(typeof(Attribute), true);

            modifiedAttributeList = new List<Attribute>();

            if (customAttributes != null && customAttributes.Length > 0)
            {
                foreach (Attribute propertyAttribute in customAttributes)
                {
                    // Because && binds tighter than ||, this reads as: Default, or else (neither
                    // ReadOnly nor Browsable, and not an Editor when the mode is ReadOnly).
                    if (displayMode.Equals(DisplayMode.Default) ||
                            !(propertyAttribute is ReadOnlyAttribute) &&
                            !(propertyAttribute is BrowsableAttribute) &&
                            (!displayMode.Equals(DisplayMode.ReadOnly) || !(propertyAttribute is EditorAttribute)))
                    {
                        modifiedAttributeList.Add(propertyAttribute);
                    }
                }
            }

            if (displayMode.Equals(DisplayMode.ReadOnly))
            {
                modifiedAttributeList.Add(new ReadOnlyAttribute(true));
            }
            else if (displayMode.Equals(DisplayMode.Hidden))
            {
                modifiedAttributeList.Add(new BrowsableAttribute(false));
            }

            customAttributes = null;

            return modifiedAttributeList;
        }
        /// <summary>
        /// Reports the element's runtime type, or null when no element is set.
        /// </summary>
        protected override Type ComponentType { get => this.ModelElement?.GetType(); }
    }
}
