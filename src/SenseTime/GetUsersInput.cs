/*
 * Holds optional filters for a user query; every member may be left unset, and there is no paging.
 */
namespace Zaltavan.School.SenseTime;

public class GetUsersInput
{
    public int? Type { get; set; }
    public string Name { get; set; }
    public string JobNumber { get; set; }
    public string ICNumber { get; set; }
    public long? Id { get; set; }
}
