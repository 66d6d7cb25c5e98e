namespace Zendavan.Rets.Metadata {
    using System;

    /// <summary>
    /// Implement this interface and a <see cref="System.Collections.Generic.IComparer{T}"/> and we can determine
    /// which metadata items are the most recent, as well as compare versions of same resource
    /// or class or table in order to figure out what differences may exist.
    /// This is not a standard portion of the RETS client API as we cannot assume
    /// that a "version" for one server is even _comparable_ to a "version" from
    /// another server.
    ///
    /// We assume that version may indicate a release that prompts update to software system
    /// handling the metadata or may indicate a change in the dataset. Or could, of course, be 
    /// some other nonsense that the producer thought was important.
    /// </summary>
    /// <remarks>
    /// The base interface defines a get, and not a set, in order to avoid
    /// conflicting with potential implementation_of_the_interface decisions, as it is not
    /// yet clear that all metadata objects have "Date" and "Version" properties.
    /// </remarks>
    public interface IVersionedMetadata {
        string Date { get; }
        /// <summary>
        /// Version is a plain string. Ordinal order can put "1.10" before "1.9", so ordering
        /// versions needs its own IComparer.
        /// </summary>
        string Version { get; }
        /// <summary>
        /// Prefer this to Date when ordering, since string order matches time order only when every
        /// item writes its date in one fixed format.
        /// </summary>
        DateTime DateTime { get; }
    }
}
