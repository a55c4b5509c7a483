/*
 * Contract that turns referral settlements with navigation data into a FileDto, returned as a
 * Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Referrals.Exporting;

public interface IReferralSettlementExcelExporter
{
    Task<FileDto> ExportToFile(List<ReferralSettlementWithNavigationPropertiesDto> referralSettlements);
}
