/*
 * Builds an .xlsx export of referral settlements. `ExportToFile` passes a timestamped file name
 * and a fill callback to the inherited `CreateExcelPackageAsync`, and returns the resulting
 * `FileDto`. The callback adds one localized worksheet with a header row, writes one row per DTO
 * in list order, and formats the paid-time column as a date.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using OfficeOpenXml;

using Zaltavan.School.DataExporting.Excel.EpPlus;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;

namespace Zaltavan.School.Referrals.Exporting;

public class ReferralSettlementExcelExporter(ITempFileCacheManager tempFileCacheManager)
    : EpPlusExcelExporterBase(tempFileCacheManager), IReferralSettlementExcelExporter
{
    private readonly ITempFileCacheManager _tempFileCacheManager = tempFileCacheManager;

    public virtual async Task<FileDto> ExportToFile(List<ReferralSettlementWithNavigationPropertiesDto> referralSettlements)
    {
        return await CreateExcelPackageAsync(
            $"referral-settlements-{Clock.Now:yyyy-MM-dd-HH-mm-ss}.xlsx",
            excelPackage =>
            {

                // Sheet name, headers and enum labels all go through the localizer `L`, so the
                // workbook's text follows the current culture.
                var sheet = excelPackage.Workbook.Worksheets.Add(L["ReferralSettlements"]);
                sheet.OutLineApplyStyle = true;

                AddHeader(
                    sheet,
                    L["SettlementNumber"],
                    L["SettlementAmount"],
                    L["BasicAmount"],
                    L["SettlementRatio"],
                    L["RefundedAmount"],
                    L["PaymentState"],
                    L["PaymentMethodId"],
                    L["PaidTime"],
                    L["Description"],
                    L["ReferralType"]
                    );

                // Data starts at row 2, leaving row 1 for the header. The selectors must stay in
                // the same order as the headers. The ratio column is SettlementAmount /
                // BasicAmount rounded to 4 places; for example, 150 / 1000 gives 0.15. It is blank
                // when there is no referral, and 0 when the amount is null or the basic amount is
                // not positive, which also avoids dividing by zero. Enum columns are looked up
                // under keys such as "Enum:PaymentStatus:{number}".
                AddObjects(
                    sheet, 2, referralSettlements,
                    _ => _.ReferralSettlement.SettlementNumber,
                    _ => _.ReferralSettlement.SettlementAmount,
                    _ => _.Referral?.BasicAmount,
                    _ => _.Referral == null ? null : _.ReferralSettlement.SettlementAmount.HasValue && _.Referral.BasicAmount > 0 ? Math.Round(_.ReferralSettlement.SettlementAmount.Value / _.Referral.BasicAmount, 4) : 0,
                    _ => _.ReferralSettlement.RefundedAmount,
                    _ => L[$"Enum:PaymentStatus:{(int)_.ReferralSettlement.PaymentState}"],
                    _ => _.PaymentMethodName,
                    _ => _.ReferralSettlement.PaidTime,
                    _ => _.ReferralSettlement.Description,
                    _ => _.Referral == null ? null : L[$"Enum:ReferralType:{(int)_.Referral.ReferralType}"]
                    );

                // Column 8 is PaidTime, the eighth selector above. This index must change if
                // columns are inserted or reordered.
                var paidTimeColumn = sheet.Column(8);
                paidTimeColumn.Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";  // 設定格式樣式
                paidTimeColumn.AutoFit();

            });
    }
}
