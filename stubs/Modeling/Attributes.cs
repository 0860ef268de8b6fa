// Stand-in for the Visual Studio Modeling SDK: the attributes with which a model declares its metadata.
namespace Microsoft.VisualStudio.Modeling
{
    using System;

    /// <summary>How many links one player of a role may have.</summary>
    public enum Multiplicity
    {
        ZeroMany,
        ZeroOne,
        One,
    }

    /// <summary>Marks a domain property or a role, and gives its Id.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DomainObjectIdAttribute : Attribute
    {
        public DomainObjectIdAttribute(string id)
        {
            this.Id = new Guid(id);
        }

        public Guid Id { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DomainRelationshipAttribute : Attribute
    {
        public bool IsEmbedding { get; set; }

        public bool AllowsDuplicates { get; set; }
    }

    /// <summary>Marks one of a link's two role properties.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DomainRoleAttribute : Attribute
    {
        public Multiplicity Multiplicity { get; set; }

        public bool IsEmbedding { get; set; }
    }
}
