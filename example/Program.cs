// Plays the DSL author's and the Properties window's part for a small shop model, and prints what the window shows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Design;
using Mirenix.Dsl.Extensions.PropertyVisibility;
using PropertiesWindow;

// Registered before any element is described, so each TypeDescriptor query below already goes
// through the registered provider.
ModelTypeDescriptionProvider.RegisterProvider<Product>();

Store store = new Store();
Catalog catalog = new Catalog(store) { Name = "Groceries" };
// Farm starts approved and Dairy does not, so the two suppliers start on opposite sides of
// Supplier's Address rule and of Product's candidate filter.
Supplier farm = new Supplier(store) { Name = "Farm", Approved = true, Address = "Hill Road 1" };
Supplier dairy = new Supplier(store) { Name = "Dairy" };
Product apples = new Product(store) { Name = "Apples", Kind = "food", Price = 2.5m };
Product milk = new Product(store) { Name = "Milk", Kind = "drink", Price = 1.2m };
// Embedding Apples in the catalog is what gives Apples a Shelf row, read from this link. Milk has
// no catalog link and no supplier link.
new CatalogHasProducts(store) { Catalog = catalog, Product = apples, Shelf = 4 };
new ProductHasSupplier(store) { Product = apples, Supplier = farm };

// Shown asks for the properties again on each call, so flipping Approved between the two calls is
// enough to change what Dairy lists.
Console.WriteLine($"Dairy not approved:         {Shown(dairy)}");
dairy.Approved = true;
Console.WriteLine($"Dairy approved:             {Shown(dairy)}");
// Product declares no Shelf property, so the value 4 can only come from the Shelf of Apples'
// catalog link.
Console.WriteLine($"Apples on sale:             {Shown(apples)}; Shelf = {TypeDescriptor.GetProperties(apples)["Shelf"].GetValue(apples)}");
// With Discontinued set, Product's decorators hide Price, make Name read-only, and make its
// Catalog and Supplier rows read-only.
apples.Discontinued = true;
Console.WriteLine($"Apples discontinued:        {Shown(apples)}");
// Farm is unapproved just before the candidates are read. FindElements yields Farm and then Dairy
// in creation order, and Product's filter drops Farm, so only Dairy, approved earlier, remains.
farm.Approved = false;
// Milk has a Supplier row because it plays ProductHasSupplier's Product role, which is ZeroOne.
// The cast needs that row to be a RolePlayerPropertyDescriptor.
var supplier = (RolePlayerPropertyDescriptor)TypeDescriptor.GetProperties(milk)["Supplier"];
Console.WriteLine($"Milk's supplier candidates: {string.Join(", ", supplier.ElementList.Cast<Supplier>().Select(s => s.Name))}");

PropertyDescriptor applesUnit = TypeDescriptor.GetProperties(apples)["Unit"];
PropertyDescriptor milkUnit = TypeDescriptor.GetProperties(milk)["Unit"];
// Apples has Kind "food", so its Unit values are piece and kg.
Console.WriteLine($"Units of Apples:            {Units(new GridRow(apples, applesUnit))}");
// The descriptors must follow the order of the elements handed to GridRow below, because
// MergedRowDescriptor pairs each descriptor with the element at the same index.
MergedRowDescriptor merged = new MergedRowDescriptor(new[] { applesUnit, milkUnit });
// Milk offers piece and litre. Product never sets the operation argument, so how the two lists
// merge rests on the operation the converter starts with.
Console.WriteLine($"Units of Apples and Milk:   {Units(new GridRow(new object[] { apples, milk }, merged))}");

// Lists the names in the descriptors' own order, unsorted, and marks read-only rows.
static string Shown(object element) => string.Join(", ", TypeDescriptor.GetProperties(element).Cast<PropertyDescriptor>()
    .Select(property => property.Name + (property.IsReadOnly ? " (read-only)" : "")));

// The row is the context for both questions. It carries the selected element, or a merged row's
// element array.
static string Units(GridRow row)
{
    TypeConverter converter = row.PropertyDescriptor.Converter;
    return string.Join(", ", converter.GetStandardValues(row).Cast<string>()) + (converter.GetStandardValuesExclusive(row) ? " (exclusive)" : "");
}

public class Catalog : ModelElement
{
    public Catalog(Store store) : base(store) { }

    [DomainObjectId("a1000000-0000-0000-0000-000000000001")]
    public string Name { get; set; }
}

/// <summary>A supplier's address shows only once it is approved.</summary>
[PropertyBehavior("Address", DisplayMode.Hidden, "Approved", false)]
public class Supplier : ModelElement
{
    public Supplier(Store store) : base(store) { }

    [DomainObjectId("a2000000-0000-0000-0000-000000000001")]
    public string Name { get; set; }

    [DomainObjectId("a2000000-0000-0000-0000-000000000002")]
    public bool Approved { get; set; }

    [DomainObjectId("a2000000-0000-0000-0000-000000000003")]
    public string Address { get; set; }
}

/// <summary>A discontinued product hides its price and locks its name and role players. Its supplier candidates are
/// the approved suppliers, and it offers units by its kind.</summary>
public class Product : ModelElement, IPropertyVisibilityDecorator, IRolePlayerVisibilityDecorator, IRolePlayerProviderDecorator, IStandardValueProvider
{
    /// <summary>
    /// Must match the DomainObjectId on Unit. If the two drift apart, GetStandardValuesSupported
    /// and GetStandardValuesExclusive answer false for Unit.
    /// </summary>
    static readonly Guid UnitId = new Guid("a3000000-0000-0000-0000-000000000005");

    public Product(Store store) : base(store) { }

    [DomainObjectId("a3000000-0000-0000-0000-000000000001")]
    public string Name { get; set; }

    [DomainObjectId("a3000000-0000-0000-0000-000000000002")]
    public string Kind { get; set; }

    [DomainObjectId("a3000000-0000-0000-0000-000000000003")]
    public bool Discontinued { get; set; }

    [DomainObjectId("a3000000-0000-0000-0000-000000000004")]
    public decimal Price { get; set; }

    [DomainObjectId("a3000000-0000-0000-0000-000000000005"), TypeConverter(typeof(ExtendedStringConverter))]
    public string Unit { get; set; }

    /// <summary>
    /// Answers for every domain property of the class, whatever ids are passed in. When not
    /// discontinued, all are Default. When discontinued, Price is Hidden, Name is ReadOnly, and
    /// Kind, Discontinued and Unit stay Default.
    /// </summary>
    public IDictionary<Guid, DisplayMode> GetPropertyVisibilityModes(IEnumerable<Guid> colDomainProperties) =>
        this.GetDomainClass().AllDomainProperties.ToDictionary(property => property.Id, property =>
            !this.Discontinued ? DisplayMode.Default
            : property.Name == "Price" ? DisplayMode.Hidden
            : property.Name == "Name" ? DisplayMode.ReadOnly : DisplayMode.Default);

    /// <summary>
    /// Keys the answer by exactly the role ids asked for: all ReadOnly once discontinued, otherwise
    /// Default.
    /// </summary>
    public IDictionary<Guid, DisplayMode> GetRolePlayerVisibilityModes(IEnumerable<Guid> colDomainRoles) =>
        colDomainRoles.ToDictionary(id => id, id => this.Discontinued ? DisplayMode.ReadOnly : DisplayMode.Default);

    /// <summary>
    /// Only approved Suppliers pass the OfType and Where filters, whatever class is asked for. A
    /// candidate list asked for the Catalog class would therefore come back empty.
    /// </summary>
    public IList<ModelElement> GetRolePlayerCollection(DomainClassInfo rolePlayer) =>
        this.Store.ElementDirectory.FindElements(rolePlayer, true).OfType<Supplier>().Where(supplier => supplier.Approved).ToList<ModelElement>();

    /// <summary>
    /// The property id is not checked here. Any Kind other than "food", null included, gives piece
    /// and litre, and the operation argument is left as passed in.
    /// </summary>
    public IEnumerable<string> GetStandardValues(Guid domainPropertyID, ref SetOperation operation) =>
        this.Kind == "food" ? new[] { "piece", "kg" } : new[] { "piece", "litre" };

    public bool GetStandardValuesSupported(Guid domainPropertyID) => domainPropertyID == UnitId;

    public bool GetStandardValuesExclusive(Guid domainPropertyID) => domainPropertyID == UnitId;

    /// <summary>
    /// Every string counts as valid here, so a unit outside the offered list is not turned down by
    /// this method.
    /// </summary>
    public bool ValidateString(Guid domainPropertyID, string sValue) => true;
}

/// <summary>
/// Catalog's role is ZeroMany, so a Catalog gets no row for its products. Product's role is One,
/// which gives each Product a Catalog row.
/// </summary>
[DomainRelationship(IsEmbedding = true)]
public class CatalogHasProducts : ElementLink
{
    public CatalogHasProducts(Store store) : base(store) { }

    [DomainObjectId("a4000000-0000-0000-0000-000000000001"), DomainRole(Multiplicity = Multiplicity.ZeroMany, IsEmbedding = true)]
    public Catalog Catalog { get; set; }

    [DomainObjectId("a4000000-0000-0000-0000-000000000002"), DomainRole(Multiplicity = Multiplicity.One)]
    public Product Product { get; set; }

    [DomainObjectId("a4000000-0000-0000-0000-000000000003")]
    public int Shelf { get; set; }
}

/// <summary>
/// Only the Product side is single, so a Product gets a Supplier row but a Supplier gets no Product
/// row.
/// </summary>
[DomainRelationship]
public class ProductHasSupplier : ElementLink
{
    public ProductHasSupplier(Store store) : base(store) { }

    [DomainObjectId("a5000000-0000-0000-0000-000000000001"), DomainRole(Multiplicity = Multiplicity.ZeroOne)]
    public Product Product { get; set; }

    [DomainObjectId("a5000000-0000-0000-0000-000000000002"), DomainRole(Multiplicity = Multiplicity.ZeroMany)]
    public Supplier Supplier { get; set; }
}
