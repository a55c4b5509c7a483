/*
 * Carries new values for an entry; unlike the create input, it sets the activation time and expiry
 * directly.
 */
using System;

namespace Zaltavan.School.RewardPoints;

public class RewardPointsHistoryUpdateDto
{
    public Guid? AppUserId { get; set; }
    public int Points { get; set; }
    public string Message { get; set; }
    public DateTime CreatedOnTime { get; set; }
    public DateTime? EndDate { get; set; }
    public RewardPointType RewardPointType { get; set; }
}
