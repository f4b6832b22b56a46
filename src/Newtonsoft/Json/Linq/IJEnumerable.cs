/*
 * Sequence of JToken-derived items whose object-key indexer returns another token sequence.
 */
using System.Collections;
using System.Collections.Generic;

namespace Newtonsoft.Json.Linq
{
    public interface IJEnumerable<T> : IEnumerable<T>, IEnumerable where T : JToken
    {
        IJEnumerable<JToken> this[object key] { get; }
    }
}
