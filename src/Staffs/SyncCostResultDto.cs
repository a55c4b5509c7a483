/*
 * Current and actual cost after a sync, with the sync time.
 */
using System;

namespace Zaltavan.School.Staffs;

public class SyncCostResultDto
{
    public decimal CurrentCost { get; set; }

    public decimal ActualCost { get; set; }

    public DateTime LatestedSyncTime { get; set; }
}
