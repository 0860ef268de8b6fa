/*
 * Checks the converter on an item's Code row, which answers standard-value questions for the
 * element or elements in the GridRow context. A single element gets its IStandardValueProvider
 * answers directly, or plain string-converter answers if it has no provider. A merged row combines
 * each element's values by the operation that element returns, and counts a value as valid only if
 * every element accepts it. Each test builds its own Store after the constructor registers the
 * provider.
 */
namespace Mirenix.Dsl.Extensions.PropertyVisibility.Tests
{
    using System.ComponentModel;
    using System.Linq;
    using Microsoft.VisualStudio.Modeling;
    using PropertiesWindow;
    using Xunit;

    public class StandardValueTests
    {
        public StandardValueTests()
        {
            ModelTypeDescriptionProvider.RegisterProvider<Item>();
        }

        static PropertyDescriptor Code(Item item) => TypeDescriptor.GetProperties(item)["Code"];

        /// <summary>The converter of the window's merged row for Code, and the row it is asked with.</summary>
        static TypeConverter MergedRow(out GridRow row, params Item[] items)
        {
            MergedRowDescriptor merged = new MergedRowDescriptor(items.Select(Code).ToArray());
            row = new GridRow(items, merged);
            return merged.Converter;
        }

        [Fact]
        public void ProviderGivesTheStandardValuesOfOneElement()
        {
            ValuedItem item = new ValuedItem(new Store(), SetOperation.None, true, "a", "b");
            GridRow row = new GridRow(item, Code(item));
            TypeConverter converter = row.PropertyDescriptor.Converter;

            Assert.True(converter.GetStandardValuesSupported(row));
            Assert.True(converter.GetStandardValuesExclusive(row));
            Assert.Equal(new[] { "a", "b" }, converter.GetStandardValues(row).Cast<string>());
            // IsValid follows ValidateString, so only the offered values pass.
            Assert.True(converter.IsValid(row, "a"));
            Assert.False(converter.IsValid(row, "c"));
        }

        [Fact]
        public void ElementWithoutProviderGetsStringConverterAnswers()
        {
            Item item = new Item(new Store());
            GridRow row = new GridRow(item, Code(item));
            TypeConverter converter = row.PropertyDescriptor.Converter;

            // Without a provider the converter is still an ExtendedStringConverter, but it offers
            // no values and takes any string as valid.
            Assert.IsType<ExtendedStringConverter>(converter);
            Assert.False(converter.GetStandardValuesSupported(row));
            Assert.False(converter.GetStandardValuesExclusive(row));
            Assert.Null(converter.GetStandardValues(row));
            Assert.True(converter.IsValid(row, "c"));
        }

        [Fact]
        public void SeveralElementsGetTheUnionOfTheirValuesAndValidOnlyWhereAllAgree()
        {
            Store store = new Store();
            // The values combine as a, b union b, c, giving a, b, c. Validity needs every element
            // to agree, so only b passes: the second element rejects a.
            TypeConverter converter = MergedRow(out GridRow row,
                new ValuedItem(store, SetOperation.None, true, "a", "b"),
                new ValuedItem(store, SetOperation.Union, true, "b", "c"));

            Assert.Equal(new[] { "a", "b", "c" }, converter.GetStandardValues(row).Cast<string>());
            Assert.True(converter.GetStandardValuesSupported(row));
            Assert.True(converter.GetStandardValuesExclusive(row));
            Assert.True(converter.IsValid(row, "b"));
            Assert.False(converter.IsValid(row, "a"));
        }

        [Fact]
        public void IntersectionHoldsOnceAnyProviderAnswersItAndOneNoUnsupportsAll()
        {
            Store store = new Store();
            // All three lists intersect, a, b, c with b, c with c, d, leaving only c: one
            // Intersection answer is expected to make the whole merge an intersection. The third
            // element's false turns off supported and exclusive for the row, though its values
            // still take part.
            TypeConverter converter = MergedRow(out GridRow row,
                new ValuedItem(store, SetOperation.Union, true, "a", "b", "c"),
                new ValuedItem(store, SetOperation.Intersection, true, "b", "c"),
                new ValuedItem(store, SetOperation.Union, false, "c", "d"));

            Assert.Equal(new[] { "c" }, converter.GetStandardValues(row).Cast<string>());
            Assert.False(converter.GetStandardValuesSupported(row));
            Assert.False(converter.GetStandardValuesExclusive(row));
        }
    }
}
