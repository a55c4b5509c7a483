/*
 * Names a user and the group ids for the move-in-black call.
 */
using System.Collections.Generic;

namespace Zaltavan.School.SenseTime;

public class MoveInBlackInput
{
    public long UserId { get; set; }
    public List<long> GroupIds { get; set; }
}
