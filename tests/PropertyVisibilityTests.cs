/*
 * Checks through TypeDescriptor what the registered provider shows for the test model: which
 * descriptor class each kind of item gets, how PropertyBehavior rules and the two visibility
 * decorators hide rows or toggle read-only, where role-player candidates come from, and which link
 * properties an item shows. Each test builds its own Store. xUnit makes a new instance per test,
 * so the constructor registers the provider for Item before every test. Shown sorts the names, so
 * the expected strings are in ordinal order, with '*' marking read-only rows.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility.Tests
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using Microsoft.VisualStudio.Modeling;
    using Microsoft.VisualStudio.Modeling.Design;
    using Xunit;

    public class PropertyVisibilityTests
    {
        public PropertyVisibilityTests()
        {
            ModelTypeDescriptionProvider.RegisterProvider<Item>();
        }

        /// <summary>
        /// Not a ModelElement. The first test expects it to show just its Size.
        /// </summary>
        public class NotAnElement
        {
            public int Size { get; set; }
        }

        /// <summary>What the Properties window shows: the property names in order, read-only ones marked with '*'.</summary>
        internal static string Shown(object element) =>
            string.Join(" ", TypeDescriptor.GetProperties(element).Cast<PropertyDescriptor>()
                .Select(property => property.Name + (property.IsReadOnly ? "*" : "")).OrderBy(name => name, StringComparer.Ordinal));

        /// <summary>
        /// Reads the Guid from the DomainObjectId on the CLR property, so tests key their modes by
        /// the same id the model declares.
        /// </summary>
        static Guid IdOf(Type type, string property) => type.GetProperty(property).GetCustomAttribute<DomainObjectIdAttribute>().Id;

        [Fact]
        public void RegisterProviderGivesModelElementTypesTheirDescriptorsAndSkipsOthers()
        {
            // Registering a type that is not a ModelElement is expected to pass without error and
            // change nothing.
            ModelTypeDescriptionProvider.RegisterProvider(new[] { typeof(NotAnElement) });
            Store store = new Store();

            Assert.Equal("Size", Shown(new NotAnElement()));
            // Folder comes from Item's single role in FolderHasItems, Target* from Referrer's
            // ReadOnly attribute, and Note* from Note's own attribute. No Referrer row appears,
            // since Target is ZeroMany.
            Assert.Equal("Code Folder Name Note* Target* Title", Shown(new Item(store)));
            ModelTypeDescriptionProvider provider = new ModelTypeDescriptionProvider();
            // The descriptor class follows what the element implements: a role-player provider
            // gets AdvancedModelTypeDescriptor, PropertyBehavior rules get ModelTypeDescriptor,
            // and a plain Item gets the base ElementTypeDescriptor.
            Assert.IsType<AdvancedModelTypeDescriptor>(provider.GetTypeDescriptor(new ProvidedItem(store)));
            Assert.IsType<ModelTypeDescriptor>(provider.GetTypeDescriptor(new BehavingItem(store)));
            Assert.IsType<ElementTypeDescriptor>(provider.GetTypeDescriptor(new Item(store)));
        }

        [Fact]
        public void PropertyBehaviorMakesNoteEditableWhileTitleIsOpen()
        {
            BehavingItem item = new BehavingItem(new Store());
            // No rule has fired yet, so Note keeps the read-only mark from its attribute.
            Assert.Equal("Code Folder Name Note* Target* Title", Shown(item));

            item.Title = "open";
            // The Editable rule lifts Note's ReadOnly attribute.
            Assert.Equal("Code Folder Name Note Target* Title", Shown(item));
        }

        [Fact]
        public void PropertyBehaviorHiddenBeatsReadOnlyBeatsEditable()
        {
            // The Editable and ReadOnly rules fire together, and ReadOnly wins.
            BehavingItem item = new BehavingItem(new Store()) { Title = "open", Code = "locked" };
            Assert.Equal("Code Folder Name Note* Target* Title", Shown(item));

            // Hidden now fires as well and removes Note altogether.
            item.Name = "secret";
            Assert.Equal("Code Folder Name Target* Title", Shown(item));
        }

        [Fact]
        public void PropertyVisibilityDecoratorHidesOrShowsReadOnlyOrEditable()
        {
            DecoratedItem item = new DecoratedItem(new Store());
            Assert.Equal("Code Folder Name Note* Target* Title", Shown(item));

            // Hidden removes Title, ReadOnly stars Name, and Editable on Note overrides its
            // ReadOnly attribute. Unmapped properties stay as declared.
            item.PropertyModes[IdOf(typeof(Item), "Title")] = DisplayMode.Hidden;
            item.PropertyModes[IdOf(typeof(Item), "Name")] = DisplayMode.ReadOnly;
            item.PropertyModes[IdOf(typeof(Item), "Note")] = DisplayMode.Editable;
            Assert.Equal("Code Folder Name* Note Target*", Shown(item));
        }

        [Fact]
        public void RolePlayerVisibilityDecoratorHidesOrShowsReadOnlyOrEditable()
        {
            DecoratedItem item = new DecoratedItem(new Store());
            Guid folderRole = IdOf(typeof(FolderHasItems), "Item");
            Guid referrerRole = IdOf(typeof(ItemReferencesTarget), "Referrer");
            // Keys are the roles the item plays. Hidden on its FolderHasItems role removes Folder,
            // and Editable on its Referrer role lifts the ReadOnly that Target carries.
            item.RoleModes[folderRole] = DisplayMode.Hidden;
            item.RoleModes[referrerRole] = DisplayMode.Editable;
            Assert.Equal("Code Name Note* Target Title", Shown(item));

            // ReadOnly on both roles gives Folder* and keeps Target*.
            item.RoleModes[folderRole] = DisplayMode.ReadOnly;
            item.RoleModes[referrerRole] = DisplayMode.ReadOnly;
            Assert.Equal("Code Folder* Name Note* Target* Title", Shown(item));
            // The Target role, of many links, is never asked for and gets no Referrer property.
            Assert.Equal(new[] { folderRole, referrerRole }, item.RoleIdsAsked.Distinct().OrderBy(id => id));
        }

        [Fact]
        public void RolePlayerCandidatesComeFromTheProviderElseFromTheStore()
        {
            Store store = new Store();
            ProvidedItem provided = new ProvidedItem(store);
            DecoratedItem decorated = new DecoratedItem(store);
            // This Folder shows that elements which are not Items never become Target candidates.
            new Folder(store);
            provided.Candidates.Add(decorated);

            // The provider's list wins over the store. DecoratedItem has no provider, so it lists
            // every Item-derived element in creation order.
            Assert.Equal(new ModelElement[] { decorated }, Candidates(provided));
            Assert.Equal(new ModelElement[] { provided, decorated }, Candidates(decorated));
        }

        /// <summary>
        /// Target is the row for the role opposite Referrer, and its candidates are Items.
        /// </summary>
        static System.Collections.Generic.IList<ModelElement> Candidates(Item item) =>
            ((RolePlayerPropertyDescriptor)TypeDescriptor.GetProperties(item)["Target"]).ElementList;

        [Fact]
        public void EmbeddedElementShowsItsEmbeddingLinksProperties()
        {
            Store store = new Store();
            DecoratedItem item = new DecoratedItem(store);
            // Only the embedding link's Position becomes a row of the item; the referencing link's
            // Weight does not.
            new FolderHasItems(store) { Folder = new Folder(store), Item = item, Position = 3 };
            new ItemReferencesTarget(store) { Referrer = item, Target = new Item(store), Weight = 5 };

            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
            Assert.Equal(3, properties["Position"].GetValue(item));
            Assert.Null(properties["Weight"]);
        }
    }
}
