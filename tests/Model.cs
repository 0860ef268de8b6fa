// The tests' own small model: folders embed items, and an item may refer to one target item.
namespace Mirenix.Dsl.Extensions.PropertyVisibility.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Microsoft.VisualStudio.Modeling;

    /// <summary>
    /// Plays the embedding end of FolderHasItems. Name is its only domain property.
    /// </summary>
    public class Folder : ModelElement
    {
        public Folder(Store store) : base(store) { }

        [DomainObjectId("10000000-0000-0000-0000-000000000001")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Note's ReadOnly attribute keeps it read-only unless a behavior or decorator overrides it.
    /// Code's ExtendedStringConverter is the converter the standard-value tests reach through the
    /// Code row.
    /// </summary>
    public class Item : ModelElement
    {
        /// <summary>
        /// A const so the DomainObjectId on Code and ValuedItem's id checks share one literal.
        /// </summary>
        public const string CodeId = "20000000-0000-0000-0000-000000000004";

        public Item(Store store) : base(store) { }

        [DomainObjectId("20000000-0000-0000-0000-000000000001")]
        public string Name { get; set; }

        [DomainObjectId("20000000-0000-0000-0000-000000000002")]
        public string Title { get; set; }

        [DomainObjectId("20000000-0000-0000-0000-000000000003"), ReadOnly(true)]
        public string Note { get; set; }

        [DomainObjectId(CodeId), TypeConverter(typeof(ExtendedStringConverter))]
        public string Code { get; set; }
    }

    /// <summary>
    /// An Item's role here is One, so every Item gets a Folder row. Because the relationship
    /// embeds, an embedded item also shows Position.
    /// </summary>
    [DomainRelationship(IsEmbedding = true, AllowsDuplicates = false)]
    public class FolderHasItems : ElementLink
    {
        public FolderHasItems(Store store) : base(store) { }

        [DomainObjectId("30000000-0000-0000-0000-000000000001"), DomainRole(Multiplicity = Multiplicity.ZeroMany, IsEmbedding = true)]
        public Folder Folder { get; set; }

        [DomainObjectId("30000000-0000-0000-0000-000000000002"), DomainRole(Multiplicity = Multiplicity.One)]
        public Item Item { get; set; }

        [DomainObjectId("30000000-0000-0000-0000-000000000003")]
        public int Position { get; set; }
    }

    /// <summary>
    /// Referrer is ZeroOne, so an Item gets a Target row, which carries Referrer's ReadOnly
    /// attribute and shows as read-only. Target is ZeroMany, so no Referrer row appears. Weight is
    /// not shown because the link does not embed.
    /// </summary>
    [DomainRelationship]
    public class ItemReferencesTarget : ElementLink
    {
        public ItemReferencesTarget(Store store) : base(store) { }

        [DomainObjectId("40000000-0000-0000-0000-000000000001"), DomainRole(Multiplicity = Multiplicity.ZeroOne), ReadOnly(true)]
        public Item Referrer { get; set; }

        [DomainObjectId("40000000-0000-0000-0000-000000000002"), DomainRole(Multiplicity = Multiplicity.ZeroMany)]
        public Item Target { get; set; }

        [DomainObjectId("40000000-0000-0000-0000-000000000003")]
        public int Weight { get; set; }
    }

    /// <summary>
    /// Three rules on Note, keyed to Name, Code and Title. When several fire, Hidden beats ReadOnly
    /// beats Editable; when none fires, Note keeps its ReadOnly attribute.
    /// </summary>
    [PropertyBehavior("Note", DisplayMode.Hidden, "Name", "secret")]
    [PropertyBehavior("Note", DisplayMode.ReadOnly, "Code", "locked")]
    [PropertyBehavior("Note", DisplayMode.Editable, "Title", "open")]
    public class BehavingItem : Item
    {
        public BehavingItem(Store store) : base(store) { }
    }

    /// <summary>Shows each property and role player as its maps say, by id; Default where they say nothing.</summary>
    public class DecoratedItem : Item, IPropertyVisibilityDecorator, IRolePlayerVisibilityDecorator
    {
        public DecoratedItem(Store store) : base(store) { }

        public Dictionary<Guid, DisplayMode> PropertyModes { get; } = new Dictionary<Guid, DisplayMode>();

        /// <summary>
        /// Keyed by the id of the role the item itself plays, such as FolderHasItems.Item, not by
        /// the role a row is named after.
        /// </summary>
        public Dictionary<Guid, DisplayMode> RoleModes { get; } = new Dictionary<Guid, DisplayMode>();

        /// <summary>
        /// Every id passed in is appended on each call, so repeats pile up across calls. Readers
        /// apply Distinct.
        /// </summary>
        public List<Guid> RoleIdsAsked { get; } = new List<Guid>();

        public IDictionary<Guid, DisplayMode> GetPropertyVisibilityModes(IEnumerable<Guid> colDomainProperties) =>
            colDomainProperties.ToDictionary(id => id, id => this.PropertyModes.GetValueOrDefault(id));

        public IDictionary<Guid, DisplayMode> GetRolePlayerVisibilityModes(IEnumerable<Guid> colDomainRoles)
        {
            this.RoleIdsAsked.AddRange(colDomainRoles);
            return colDomainRoles.ToDictionary(id => id, id => this.RoleModes.GetValueOrDefault(id));
        }
    }

    /// <summary>
    /// Returns its own Candidates list, unchanged, for any role player class, so elements added
    /// later appear in the next answer.
    /// </summary>
    public class ProvidedItem : Item, IRolePlayerProviderDecorator
    {
        public ProvidedItem(Store store) : base(store) { }

        public List<ModelElement> Candidates { get; } = new List<ModelElement>();

        public IList<ModelElement> GetRolePlayerCollection(DomainClassInfo rolePlayer) => this.Candidates;
    }

    /// <summary>Offers its values for Code only.</summary>
    public class ValuedItem : Item, IStandardValueProvider
    {
        /// <summary>
        /// The stored operation is handed back from every GetStandardValues call. Supported gates
        /// both the supported and the exclusive answers.
        /// </summary>
        public ValuedItem(Store store, SetOperation operation, bool supported, params string[] values) : base(store)
        {
            this.Operation = operation;
            this.Supported = supported;
            this.Values = values;
        }

        public SetOperation Operation { get; }

        public bool Supported { get; }

        public string[] Values { get; }

        public IEnumerable<string> GetStandardValues(Guid domainPropertyID, ref SetOperation operation)
        {
            operation = this.Operation;
            // Sets the operation even for other properties, but gives values only for Code and
            // null otherwise.
            return domainPropertyID == new Guid(CodeId) ? this.Values : null;
        }

        /// <summary>
        /// With supported false, both this and the exclusive answer are false, yet
        /// GetStandardValues still returns the values.
        /// </summary>
        public bool GetStandardValuesSupported(Guid domainPropertyID) => this.Supported && domainPropertyID == new Guid(CodeId);

        public bool GetStandardValuesExclusive(Guid domainPropertyID) => this.Supported && domainPropertyID == new Guid(CodeId);

        /// <summary>
        /// Checks membership in Values for any property id. With no values, every string is
        /// invalid.
        /// </summary>
        public bool ValidateString(Guid domainPropertyID, string sValue) => this.Values.Contains(sValue);
    }
}
