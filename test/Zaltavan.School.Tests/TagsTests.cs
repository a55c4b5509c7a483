/*
 * Seeds tags and their entity links straight into the database through a scoped service provider.
 * It then reads them back through the all-entity-type-tags endpoint. The checks confirm that each
 * tag of the requested type comes with the ids of the entities it marks and their count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.CmsKit.Tags;
using Xunit;
using Zaltavan.School.EntityFrameworkCore;
using Zaltavan.School.Tags;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class TagsTests(SchoolApiFactory factory)
{
    [Fact]
    public async Task The_tags_of_an_entity_type_come_with_their_tagged_entity_ids_and_count()
    {
        // A fresh entity type per run keeps tags from other runs or tests out of the filtered
        // result.
        var type = "tag-type-" + Guid.NewGuid().ToString("N");
        var vip = new Tag(Guid.NewGuid(), type, "vip");
        var late = new Tag(Guid.NewGuid(), type, "late");
        await factory.InScopeAsync(async sp =>
        {
            var db = sp.GetRequiredService<SchoolDbContext>();
            // The third tag is also named vip but sits under another entity type, so it must not
            // appear in the response.
            db.Tags.AddRange(vip, late, new Tag(Guid.NewGuid(), type + "-other", "vip"));
            db.EntityTags.AddRange(new EntityTag(vip.Id, "e-1"), new EntityTag(vip.Id, "e-2"), new EntityTag(late.Id, "e-1"));
            await db.SaveChangesAsync();
        });

        var tags = await factory.Client().GetFromJsonAsync<List<EntityTypeTagDto>>($"api/app/tags/all-entity-type-tags?entityType={type}");

        // Order() makes the checks independent of the order the endpoint returns things in. The
        // vip tag links e-1 and e-2, so its count is 2.
        Assert.Equal(["late", "vip"], tags.Select(t => t.Tag.Name).Order());
        var vipTag = tags.Single(t => t.Tag.Id == vip.Id);
        Assert.Equal((2, type), (vipTag.EntityCount, vipTag.Tag.EntityType));
        Assert.Equal(["e-1", "e-2"], vipTag.EntityIds.Order());
        Assert.Equal(["e-1"], tags.Single(t => t.Tag.Id == late.Id).EntityIds);
    }
}
