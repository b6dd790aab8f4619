using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Quasaren.Common.Core.Extensions
{
    /// <summary>
    /// Sort direction 
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SortDirection
    {
        /// <summary>
        /// Sort by ascending order.
        /// </summary>
        Ascending,

        /// <summary>
        /// Sort by descending order.
        /// </summary>
        Descending
    }
}
