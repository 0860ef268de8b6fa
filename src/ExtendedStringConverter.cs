/*
 * Gives string properties in the property grid drop-down values and validation taken from the
 * IStandardValueProvider objects attached to the domain properties being edited. Each public
 * override calls ReflectContextInfo, which maps each provider to a domain property Id and uses
 * GetContextInfo to unwrap a descriptor that wraps several descriptors. The supported, exclusive
 * and valid checks combine the providers with a logical AND and stop at the first false. The
 * standard values are combined by union or intersection. When no provider is found, each override
 * falls back to plain StringConverter behavior.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Modeling.Design;
using System.ComponentModel;
using System.Linq;

namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    public sealed class ExtendedStringConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return GetStandardValuesSupportedFromContext(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return GetStandardValuesExclusiveFromContext(context);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return GetStandardValuesFromContext(context);
        }

        public override bool IsValid(ITypeDescriptorContext context, Object value)
        {
            return GetIsValidFromContext(context, value);
        }

        /// <summary>
        /// Reads the inner "descriptors" array from a composite descriptor through the
        /// GetFieldValue extension, and maps each distinct provider to a property Id; returns an
        /// empty map when that value is not a PropertyDescriptor array.
        /// </summary>
        Dictionary<IStandardValueProvider, Guid> GetContextInfo(PropertyDescriptor propertyDescriptor)
        {
            var prov = new Dictionary<IStandardValueProvider, Guid>();
            PropertyDescriptor[] descriptors = propertyDescriptor.GetFieldValue("descriptors") as PropertyDescriptor[];
            if (descriptors != null)
            {
                descriptors.ForEach(item =>
                {
                    if (item != null && item is ElementPropertyDescriptor)
                    {
                        ElementPropertyDescriptor des = item as ElementPropertyDescriptor;
                        IStandardValueProvider oProv = des.GetStandardValueProvider();
                        if (oProv != null)
                        {
                            // A provider shared by several descriptors keeps one entry, and the Id
                            // of the last descriptor seen overwrites earlier ones; for example,
                            // descriptors for properties P1 then P2 sharing provider X leave X
                            // mapped to P2's Id.
                            if (!prov.ContainsKey(oProv))
                            {
                                prov.Add(oProv, Guid.Empty);
                            }

                            if (!(prov[oProv].Equals(des.DomainPropertyInfo.Id)))
                            {
                                prov[oProv] = des.DomainPropertyInfo.Id;
                            }
                        }
                    }
                });
            }

            return prov;
        }

        /// <summary>
        /// This method retrieves the details of the current context
        /// </summary>
        Dictionary<IStandardValueProvider, Guid> ReflectContextInfo(ITypeDescriptorContext context)
        {
            var prov = new Dictionary<IStandardValueProvider, Guid>();

            if (context != null)
            {
                // A descriptor that is not an ElementPropertyDescriptor is treated as a wrapper
                // around other descriptors; otherwise the single descriptor's provider is used
                // directly.
                if (!(context.PropertyDescriptor is ElementPropertyDescriptor))
                {
                    prov = GetContextInfo(context.PropertyDescriptor);
                }
                else
                {
                    ElementPropertyDescriptor des = context.PropertyDescriptor as ElementPropertyDescriptor;
                    IStandardValueProvider oProv = des?.GetStandardValueProvider();
                    if (oProv != null)
                    {
                        if (!prov.ContainsKey(oProv))
                        {
                            prov.Add(oProv, Guid.Empty);
                        }

                        if (!(prov[oProv].Equals(des.DomainPropertyInfo.Id)))
                        {
                            prov[oProv] = des.DomainPropertyInfo.Id;
                        }
                    }
                }

            }
            return prov;
        }

        bool GetStandardValuesExclusiveFromContext(ITypeDescriptorContext context)
        {
            bool isExclusive = false;
            // An empty map means no provider applies, so the else branch defers to the base
            // converter.
            var oProvider = ReflectContextInfo(context);
            if (oProvider != null && oProvider.Count > 0)
            {
                isExclusive = true;
                foreach (var kvp in oProvider)
                {
                    // A null provider, or an entry still holding Guid.Empty because no property Id
                    // replaced it, makes the whole result false.
                    if (kvp.Key == null || kvp.Value.Equals(Guid.Empty))
                    {
                        isExclusive = false;
                    }
                    else
                    {
                        isExclusive &= kvp.Key.GetStandardValuesExclusive(kvp.Value);
                    }
                    if (!isExclusive)
                    {
                        break;
                    }
                }
            }
            else
            {
                isExclusive = base.GetStandardValuesExclusive(context);
            }
            return isExclusive;
        }

        TypeConverter.StandardValuesCollection GetStandardValuesFromContext(ITypeDescriptorContext context)
        {
            StandardValuesCollection values = null;
            List<string> colValues = null;
            // The first usable provider's list seeds colValues, so merging it with itself leaves
            // it unchanged. Later lists are unioned or intersected depending on the merged
            // operation; for example, {A,B} then {B,C} gives {A,B,C} under Union or None, and {B}
            // otherwise.
            var oProvider = ReflectContextInfo(context);
            if (oProvider != null && oProvider.Count > 0)
            {
                colValues = null;

                SetOperation currentSet = SetOperation.None;
                foreach (var kvp in oProvider)
                {
                    if (kvp.Key != null && !kvp.Value.Equals(Guid.Empty))
                    {
                        var colTemp = new List<string>();
                        var set = SetOperation.None;
                        // A provider returning null counts as an empty list, so under intersection
                        // it empties the result.
                        colTemp.AddRange(kvp.Key.GetStandardValues(kvp.Value, ref set) ?? new List<string>());
                        if (colValues == null)
                        {
                            colValues = colTemp;
                        }

                        // The operation reported by each provider is folded into currentSet before
                        // that provider's list is combined, so one provider's choice can change
                        // how every later list is merged.
                        currentSet = currentSet.Merge(set);
                        if (SetOperation.Union.Equals(currentSet) || SetOperation.None.Equals(currentSet))
                        {
                            colValues = (colValues.Union(colTemp)).ToList();
                        }
                        else
                        {
                            colValues = (colValues.Intersect(colTemp)).ToList();
                        }
                        colTemp.Clear();
                        colTemp = null;
                    }
                }

                // When nothing remains after merging, null is returned rather than an empty
                // collection.
                if (colValues != null && colValues.Count > 0)
                {
                    values = new StandardValuesCollection((colValues.Distinct()).ToList());
                }
            }
            else
            {
                values = base.GetStandardValues(context);
            }
            colValues = null;
            return values;
        }

        bool GetStandardValuesSupportedFromContext(ITypeDescriptorContext context)
        {
            bool isSupported = false;
            // This follows the same AND-and-stop pattern as the exclusive check, asking each
            // provider whether it supports standard values for its mapped property Id.
            var oProvider = ReflectContextInfo(context);
            if (oProvider != null && oProvider.Count > 0)
            {
                isSupported = true;
                foreach (var kvp in oProvider)
                {
                    if (kvp.Key == null || kvp.Value.Equals(Guid.Empty))
                    {
                        isSupported = false;
                    }
                    else
                    {
                        isSupported &= kvp.Key.GetStandardValuesSupported(kvp.Value);
                    }
                    if (!isSupported)
                    {
                        break;
                    }
                }
            }
            else
            {
                isSupported = base.GetStandardValuesSupported(context);
            }
            return isSupported;
        }

        bool GetIsValidFromContext(ITypeDescriptorContext context, Object value)
        {
            bool isValid = false;
            var oProvider = ReflectContextInfo(context);
            if (oProvider != null && oProvider.Count > 0)
            {
                isValid = true;
                foreach (var kvp in oProvider)
                {
                    if (kvp.Key == null || kvp.Value.Equals(Guid.Empty))
                    {
                        isValid = false;
                    }
                    else
                    {
                        // A value that is not a string reaches each provider's ValidateString as
                        // null.
                        isValid &= kvp.Key.ValidateString(kvp.Value, value as string);
                    }
                    if (!isValid)
                    {
                        break;
                    }
                }
            }
            else
            {
                isValid = base.IsValid(context, value);
            }
            return isValid;
        }
    }
}
