namespace Mirenix.Dsl.Extensions.PropertyVisibility
{
    using System;

    /// <summary>
    /// Represents a binary set operation.
    /// </summary>
    [Flags]
    public enum SetOperation : byte
    {
        /// <summary>
        /// This operation was a no operation.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Represents the logical AND between 2 sets.
        /// </summary>
        Intersection = 0x1,
        /// <summary>
        /// Represents the logical OR between 2 sets.
        /// </summary>
        Union = 0x2,
    }
}
