/*
 * Paged, sorted filter for reward-point history entries. It offers free text, Min/Max pairs over
 * points, balance, used amount, end date, valid points and activation time, and exact matches on
 * message, order, type and user.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.RewardPoints;

public class GetRewardPointsHistoriesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public int? PointsMin { get; set; }
    public int? PointsMax { get; set; }
    public int? PointsBalanceMin { get; set; }
    public int? PointsBalanceMax { get; set; }
    public decimal? UsedAmountMin { get; set; }
    public decimal? UsedAmountMax { get; set; }
    public string Message { get; set; }
    public DateTime? EndDateMin { get; set; }
    public DateTime? EndDateMax { get; set; }
    public int? ValidPointsMin { get; set; }
    public int? ValidPointsMax { get; set; }
    public Guid? RelatedOrderId { get; set; }
    /// <summary>
    /// CreatedOnTime holds the activation moment, so this range filters on when the points start to
    /// count.
    /// </summary>
    public DateTime? CreatedOnTimeMin { get; set; }
    public DateTime? CreatedOnTimeMax { get; set; }
    public RewardPointType? RewardPointType { get; set; }
    public Guid? AppUserId { get; set; }
}
