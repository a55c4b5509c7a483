/*
 * Returns a reward-point entry with its user, points, balance after the entry, used amount,
 * message, activation time, expiry, valid points, order and type.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsHistoryDto : EntityDto<Guid>
{
    public Guid? AppUserId { get; set; }
    public int Points { get; set; }
    public int? PointsBalance { get; set; }
    public decimal UsedAmount { get; set; }
    public string Message { get; set; }
    public DateTime CreatedOnTime { get; set; }
    public DateTime? EndDate { get; set; }
    public int? ValidPoints { get; set; }
    public Guid? RelatedOrderId { get; set; }
    public RewardPointType RewardPointType { get; set; }
}
