/*
 * Input for adding a points entry by hand; PointsValidity is the only field the entity lacks.
 */
using System;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsHistoryCreateDto
{
    public Guid? AppUserId { get; set; }
    public int Points { get; set; }
    public string Message { get; set; }
    public RewardPointType RewardPointType { get; set; }
    public int? PointsValidity { get; set; }
}
