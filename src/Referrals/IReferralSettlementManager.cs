/*
 * Domain-service contract for summing a referral's settled amount and for issuing a new serial
 * number per tenant and optional referral category.
 */
using System;
using System.Threading.Tasks;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementManager
{
    Task<decimal> GetReferralCumulativeSettlementAmountAsync(Guid? tenantId, Guid referralId);

    Task<string> GetNewSerialNumber(Guid? tenantId, Guid? referralCategoryId);
}
