/*
 * Pairs a tag with entity ids and a separate count that nothing here ties to the list.
 */
using System.Collections.Generic;

namespace Zaltavan.School.Tags
{
    public class EntityTypeTagDto
    {
        public TagDto Tag { get; set; }
        public List<string> EntityIds { get; set; }
        public int EntityCount { get; set; }
    }
}
