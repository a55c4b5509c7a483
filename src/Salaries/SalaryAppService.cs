/*
 * Manages staff salary records. It queries them with filters, adds payment method names and
 * matching charge items to the results, sums them into summaries, and creates, recalculates or
 * deletes them along with their pay items. On create, pay items are built from the chosen pay
 * structure's units in display order, scaled by attendance ratios where enabled, with a difference
 * line for the planned cost. On update, the stored pay items are rescaled instead. Both paths set
 * SalaryBeforeTax from included, non-deduction items and ActualPaid from those plus deductions,
 * then publish a SalaryAmountChangedEto when the unit of work completes.
 */
using Zaltavan.School.Permissions;
using Zaltavan.School;
using Zaltavan.School.Staffs;
using Zaltavan.FM.Charges;
using AutoMapper.Internal.Mappers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Zaltavan.FM.Payments;
using Zaltavan.School.Salaries.Events;
using Zaltavan.School.Shared;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Linq;

namespace Zaltavan.School.Salaries;

/// <summary>
/// Every method needs the School.Salaries policy, and create, edit and delete also need their own
/// SchoolPermissions. With RemoteService disabled, ABP does not expose this service as an HTTP API
/// on its own.
/// </summary>
[Authorize("School.Salaries")]
[RemoteService(IsEnabled = false)]
public class SalaryAppService : SchoolAppService, ISalaryAppService
{
    private readonly ISalaryRepository _salaryRepository;
    private readonly IRepository<Staffs.Staff, Guid> _staffRepository;
    private readonly IRepository<PayStructure, Guid> _payStructureRepository;
    private readonly IRepository<PayItem, Guid> _payItemRepository;
    private readonly IPayStructurePayUnitRepository _payStructurePayUnitRepository;
    /// <summary>
    /// Used in create and update to read a unit's type and to find the unit of type Difference that
    /// difference lines link to.
    /// </summary>
    private readonly IPayUnitRepository _payUnitRepository;
    /// <summary>
    /// Supplies payment method names for each salary and the full method list behind the summary
    /// counts.
    /// </summary>
    private readonly IPaymentMethodAppService _paymentMethodAppService;
    private readonly ISalaryManager _salaryManager;
    private readonly IPayStructureManager _payStructureManager;
    /// <summary>
    /// Matched against a salary's SerialNumber, used as a transaction number, to tell whether a
    /// charge item exists for it.
    /// </summary>
    private readonly IChargeItemAppService _chargeItemAppService;
    private readonly IStaffPayStructureRepository _staffPayStructureRepository;
    /// <summary>
    /// Publishes SalaryAmountChangedEto after every create, update and delete.
    /// </summary>
    private readonly IDistributedEventBus _distributedEventBus;

    public SalaryAppService(
        ISalaryRepository salaryRepository,
        IRepository<Staffs.Staff, Guid> staffRepository,
        IRepository<PayStructure, Guid> payStructureRepository,
        IRepository<PayItem, Guid> payItemRepository,
        IPayStructurePayUnitRepository payStructurePayUnitRepository,
        IPayUnitRepository payUnitRepository,
        IPaymentMethodAppService paymentMethodAppService,
        ISalaryManager salaryManager,
        IPayStructureManager payStructureManager,
        IChargeItemAppService chargeItemAppService,
        IStaffPayStructureRepository staffPayStructureRepository,
        IDistributedEventBus distributedEventBus)
    {
        _salaryRepository = salaryRepository;
        _staffRepository = staffRepository;
        _payStructureRepository = payStructureRepository;
        _payItemRepository = payItemRepository;
        _payStructurePayUnitRepository = payStructurePayUnitRepository;
        _payUnitRepository = payUnitRepository;
        _paymentMethodAppService = paymentMethodAppService;
        _payStructureManager = payStructureManager;
        _salaryManager = salaryManager;
        _chargeItemAppService = chargeItemAppService;
        _staffPayStructureRepository = staffPayStructureRepository;
        _distributedEventBus = distributedEventBus;
    }

    public virtual async Task<PagedResultDto<SalaryWithNavigationPropertiesDto>> GetListAsync(GetSalariesInput input)
    {
        // The count and the page use the same filter set, so TotalCount covers all matches while
        // Items holds only one page.
        var totalCount = await _salaryRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName,
            input.DateMin, input.DateMax, input.Description,
            input.SalaryBeforeTaxMin, input.SalaryBeforeTaxMax, input.IndividualIncomeTaxMin, input.IndividualIncomeTaxMax,
            input.OtherDeductedMin, input.OtherDeductedMax, input.ActualPaidMin, input.ActualPaidMax,
            input.PaymentMethodId, input.AttendanceDueDaysMin, input.AttendanceDueDaysMax, input.AttendanceDaysMin,
            input.AttendanceDaysMax, input.PositionAttendanceDueDaysMin, input.PositionAttendanceDueDaysMax,
            input.PositionAttendanceDaysMin,
            input.PositionAttendanceDaysMax, input.SerialNumber, input.SalaryDateMin, input.SalaryDateMax,
            input.Comment, input.PlannedCostMin, input.PlannedCostMax, input.StaffId, input.PayStructureId);
        var items = await _salaryRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.DisplayName,
            input.DateMin, input.DateMax, input.Description,
            input.SalaryBeforeTaxMin, input.SalaryBeforeTaxMax, input.IndividualIncomeTaxMin, input.IndividualIncomeTaxMax,
            input.OtherDeductedMin, input.OtherDeductedMax, input.ActualPaidMin, input.ActualPaidMax,
            input.PaymentMethodId, input.AttendanceDueDaysMin, input.AttendanceDueDaysMax, input.AttendanceDaysMin,
            input.AttendanceDaysMax, input.PositionAttendanceDueDaysMin, input.PositionAttendanceDueDaysMax,
            input.PositionAttendanceDaysMin,
            input.PositionAttendanceDaysMax, input.SerialNumber, input.SalaryDateMin, input.SalaryDateMax,
            input.Comment, input.PlannedCostMin, input.PlannedCostMax, input.StaffId, input.PayStructureId,
            input.Sorting, input.MaxResultCount, input.SkipCount);

        var mapItems = ObjectMapper.Map<List<SalaryWithNavigationProperties>, List<SalaryWithNavigationPropertiesDto>>(items);
        // Each row may trigger one payment method call and one charge item call, so the number of
        // calls grows with the page size.
        foreach (var mapItem in mapItems)
        {
            if (mapItem.Salary.PaymentMethodId != null)
            {
                var itemDto = await _paymentMethodAppService.GetAsync(mapItem.Salary.PaymentMethodId.Value);
                mapItem.PaymentMethodName = itemDto.Name;
            }

            // A salary with a serial number is marked account-checked only when a charge item
            // carries that number as its transaction number. With no serial number,
            // IsAccountChecked and the ChargeItem fields keep whatever the mapping gave them.
            if (!string.IsNullOrEmpty(mapItem.Salary.SerialNumber))
            {
                var itemDto = await _chargeItemAppService.GetByTransactionNumberAsync(mapItem.Salary.SerialNumber);

                if (itemDto != null)
                {
                    mapItem.IsAccountChecked = true;
                    mapItem.ChargeItemNumber = itemDto.SerialNumber;
                    mapItem.ChargeItemDescription = itemDto.Description;
                    mapItem.ChargeItemId = itemDto.Id;
                }
                else
                {
                    mapItem.IsAccountChecked = false;
                }
            }
        }

        return new PagedResultDto<SalaryWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = mapItems
        };
    }

    /// <summary>
    /// The input object is changed in place, so a caller that reuses it afterwards sees
    /// MaxResultCount int.MaxValue and SkipCount 0.
    /// </summary>
    public virtual async Task<SalarySummaryDto> GetSummaryAsync(GetSalariesInput input)
    {
        // The page size is lifted to int.MaxValue and the skip dropped so that the sums cover
        // every matching salary.
        input.MaxResultCount = int.MaxValue;
        input.SkipCount = 0;
        var totalCount = await _salaryRepository.GetCountAsync(input.FilterText, input.Name, input.DisplayName,
            input.DateMin, input.DateMax, input.Description,
            input.SalaryBeforeTaxMin, input.SalaryBeforeTaxMax, input.IndividualIncomeTaxMin, input.IndividualIncomeTaxMax,
            input.OtherDeductedMin, input.OtherDeductedMax, input.ActualPaidMin, input.ActualPaidMax,
            input.PaymentMethodId, input.AttendanceDueDaysMin, input.AttendanceDueDaysMax, input.AttendanceDaysMin,
            input.AttendanceDaysMax, input.PositionAttendanceDueDaysMin, input.PositionAttendanceDueDaysMax,
            input.PositionAttendanceDaysMin,
            input.PositionAttendanceDaysMax, input.SerialNumber, input.SalaryDateMin, input.SalaryDateMax,
            input.Comment, input.PlannedCostMin, input.PlannedCostMax, input.StaffId, input.PayStructureId);
        var items = await _salaryRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.DisplayName,
            input.DateMin, input.DateMax, input.Description,
            input.SalaryBeforeTaxMin, input.SalaryBeforeTaxMax, input.IndividualIncomeTaxMin, input.IndividualIncomeTaxMax,
            input.OtherDeductedMin, input.OtherDeductedMax, input.ActualPaidMin, input.ActualPaidMax,
            input.PaymentMethodId, input.AttendanceDueDaysMin, input.AttendanceDueDaysMax, input.AttendanceDaysMin,
            input.AttendanceDaysMax, input.PositionAttendanceDueDaysMin, input.PositionAttendanceDueDaysMax,
            input.PositionAttendanceDaysMin,
            input.PositionAttendanceDaysMax, input.SerialNumber, input.SalaryDateMin, input.SalaryDateMax,
            input.Comment, input.PlannedCostMin, input.PlannedCostMax, input.StaffId, input.PayStructureId,
            input.Sorting, input.MaxResultCount, input.SkipCount);

        var mapItems = ObjectMapper.Map<List<SalaryWithNavigationProperties>, List<SalaryWithNavigationPropertiesDto>>(items);
        // For example, two salaries of 5000 before tax with 4600 paid, and 3000 with 2800 paid,
        // give BeforeTaxSubTotal 8000 and ActualSubTotal 7400.
        decimal beforeTaxAmount = default;
        decimal actualAmount = default;
        foreach (var mapItem in mapItems)
        {
            beforeTaxAmount += mapItem.Salary.SalaryBeforeTax;
            actualAmount += mapItem.Salary.ActualPaid;
        }

        var paymentMethodDtos = await GetAllPaymentMethodsAsync();
        var paymentMethodCounts = new List<PaymentMethodCountDto>();
        // Counts follow the DisplayOrder ascending order from GetAllPaymentMethodsAsync, and
        // methods with no matching salary are left out. Salaries with no payment method, or whose
        // method is not in that list, are counted under no method.
        foreach (var paymentMethodDto in paymentMethodDtos)
        {
            var count = mapItems.Count(x => x.Salary.PaymentMethodId == paymentMethodDto.Id);
            if (count > 0)
            {
                paymentMethodCounts.Add(new PaymentMethodCountDto
                {
                    PaymentMethod = paymentMethodDto,
                    Count = count
                });
            }
        }

        return new SalarySummaryDto()
        {
            BeforeTaxSubTotal = beforeTaxAmount,
            ActualSubTotal = actualAmount,
            PaymentMethodCounts = paymentMethodCounts
        };
    }

    /// <summary>
    /// Unlike GetListAsync, this does not look up charge items, so IsAccountChecked and the
    /// ChargeItem fields stay as mapped.
    /// </summary>
    public virtual async Task<SalaryWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        var salaryWithNavigationProperties = await _salaryRepository.GetWithNavigationPropertiesAsync(id);
        var salaryWithNavigationPropertiesDto = ObjectMapper.Map<SalaryWithNavigationProperties, SalaryWithNavigationPropertiesDto>(salaryWithNavigationProperties);

        if (salaryWithNavigationPropertiesDto.Salary.PaymentMethodId != null)
        {
            var itemDto = await _paymentMethodAppService.GetAsync(salaryWithNavigationPropertiesDto.Salary.PaymentMethodId.Value);
            salaryWithNavigationPropertiesDto.PaymentMethodName = itemDto.Name;
        }

        return salaryWithNavigationPropertiesDto;
    }

    public virtual async Task<SalaryDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<Salary, SalaryDto>(await _salaryRepository.GetAsync(id));
    }

    /// <summary>
    /// Lists only staff whose IsQuit is false. A non-blank filter matches a substring of FullName,
    /// Name or Surname.
    /// </summary>
    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
    {
        var query = (await _staffRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.FullName != null && x.FullName.Contains(input.Filter) ||
                     x.Name != null && x.Name.Contains(input.Filter) ||
                     x.Surname != null && x.Surname.Contains(input.Filter)).Where(x => x.IsQuit == false);

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Staffs.Staff>();
        // TotalCount comes from the unpaged query, so it counts every match rather than only the
        // returned page.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Staffs.Staff>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    /// <summary>
    /// Filters by a substring of Name when the filter is not blank, and applies no other condition.
    /// </summary>
    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input)
    {
        var query = (await _payStructureRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Name != null && x.Name.Contains(input.Filter));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<PayStructure>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayStructure>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.Salaries.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        // The salary is loaded before deletion so its ids and amounts can still go into the event.
        // For an unknown id, GetAsync fails here, before anything is deleted.
        var salary = await _salaryRepository.GetAsync(id);
        await _salaryRepository.DeleteAsync(id);
        // Pay items are removed by SalaryId, so every line of the salary goes with it, difference
        // lines included.
        await _payItemRepository.DeleteManyAsync(await AsyncExecuter.ToListAsync((await _payItemRepository.GetQueryableAsync()).Where(x => x.SalaryId == id)));
        // With onUnitOfWorkComplete true, the event is sent only once the unit of work completes.
        // A missing staff or pay structure is sent as Guid.Empty.
        await _distributedEventBus.PublishAsync(new SalaryAmountChangedEto
        {
            TenantId = salary.TenantId,
            StaffId = salary.StaffId ?? Guid.Empty,
            PayStructureId = salary.PayStructureId ?? Guid.Empty,
            SalaryId = salary.Id,
            SalaryDate = salary.SalaryDate,
            SalaryPaidTime = salary.Date,
            SalaryBeforeTax = salary.SalaryBeforeTax,
            ActualPaid = salary.ActualPaid,
            PlannedCost = salary.PlannedCost
        }, onUnitOfWorkComplete: true);
    }

    /// <summary>
    /// Saves in three steps: the salary is inserted, then its pay items, then the salary is updated
    /// with the sums taken from those items.
    /// </summary>
    [Authorize(SchoolPermissions.Salaries.Create)]
    public virtual async Task<SalaryDto> CreateAsync(SalaryCreateDto input)
    {
        var salary = ObjectMapper.Map<SalaryCreateDto, Salary>(input);
        salary.TenantId = CurrentTenant.Id;
        // The serial number is always generated for the current tenant and replaces any value the
        // mapping supplied.
        salary.SerialNumber = await _salaryManager.GetNewSerialNumber(CurrentTenant.Id);

        // The newest staff pay structure record, by CreationTime, for the same staff, pay
        // structure and salary date decides the planned cost and whether this is a repeat payment.
        var staffPayStructureQuery = (await _staffPayStructureRepository.GetQueryableAsync())
            .Where(x => x.StaffId == salary.StaffId && x.PayStructureId == salary.PayStructureId &&
                        x.SalaryDate == salary.SalaryDate)
            .OrderByDescending(x => x.CreationTime);

        var staffPayStructure =
            await AsyncExecuter.FirstOrDefaultAsync(staffPayStructureQuery);

        var isPayAgain = false;
        // A repeat payment means the record is already paid with a positive ActualCost.
        // PlannedCost then becomes the unpaid remainder: CurrentCost 6000 and ActualCost 4000 give
        // 2000. Otherwise PlannedCost is CurrentCost, and with no record it keeps the mapped
        // value.
        if (staffPayStructure != null && staffPayStructure.IsPaid && staffPayStructure.ActualCost > decimal.Zero)
        {
            isPayAgain = true;
        }

        if (staffPayStructure != null)
        {
            salary.PlannedCost = staffPayStructure.CurrentCost;
            if (isPayAgain)
            {
                salary.PlannedCost = staffPayStructure.CurrentCost - staffPayStructure.ActualCost;
            }
        }

        // The salary is inserted and saved before pay items are built, so each item can point at
        // the stored salary by its Id.
        salary = await _salaryRepository.InsertAsync(salary, autoSave: true);

        // structurePaymentAmount stays 0 when no pay structure is chosen, so any nonzero planned
        // cost then becomes one whole difference line.
        decimal structurePaymentAmount = default;
        var plannedCost = salary.PlannedCost;
        if (salary.PayStructureId != null)
        {
            var payStructure = await _payStructureRepository.GetAsync(salary.PayStructureId.Value);
            structurePaymentAmount = await _payStructureManager.GetTotalPayAmount(CurrentTenant.Id, payStructure.Id);
        }

        var payItems = new List<PayItem>();
        var payStructurePayUnits = await _payStructurePayUnitRepository.GetListWithNavigationPropertiesAsync(
            payStructureId: salary.PayStructureId ?? Guid.Empty, maxResultCount: int.MaxValue); //过滤掉不在PayStructurePayUnit中出现的PayUnit
        // Sorting by DisplayOrder lets the running counter i give pay items consecutive display
        // orders 0, 1, 2 in the structure's order, with the difference line last.
        payStructurePayUnits = payStructurePayUnits.OrderBy(x => x.PayStructurePayUnit.DisplayOrder).ToList();

        var i = 0;
        decimal salaryActualPaid = default;
        decimal salaryAbsolutePaid = default;
        decimal factor;

        // A first payment creates one pay item per structure unit and then, if needed, a
        // difference line.
        if (!isPayAgain)
        {
            foreach (var payStructurePayUnitWithNavigationProperty in payStructurePayUnits)
            {
                // The factor starts as the unit's own factor. The constructor's ActualPaid of
                // BaseAmount times that factor is overwritten further down, after the factor may
                // have changed.
                factor = payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.Factor;
                //foreach PayStructurePayUnit in the PayStructure selected
                var payItem = new PayItem(GuidGenerator.Create(),
                    payStructurePayUnitWithNavigationProperty.PayUnit.Name, // string name,
                    payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.BaseAmount, // decimal baseAmount = default,
                    factor, // decimal factor = default,
                    payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.BaseAmount, // decimal due = default,
                    payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.BaseAmount * factor, // decimal actualPaid = default,
                    i++ // int displayOrder = default
                );

                // For auto-calculated units the factor becomes AttendanceDays divided by
                // AttendanceDueDays when both are given. PositionAttendance units then take
                // PositionAttendanceDays over PositionAttendanceDueDays instead. When a ratio's
                // values are missing, the factor set before it stays.
                if (payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.IsAutomaticallyCalculateEnabled)
                {
                    if (input.AttendanceDueDays != null)
                    {
                        if (input.AttendanceDays != null)
                        {
                            factor = input.AttendanceDays.Value / input.AttendanceDueDays.Value;
                        }
                    }

                    if (payStructurePayUnitWithNavigationProperty.PayUnit.PayUnitType == PayUnitType.Attendance)
                    {
                        if (input.AttendanceDueDays != null)
                        {
                            if (input.AttendanceDays != null)
                            {
                                factor = input.AttendanceDays.Value / input.AttendanceDueDays.Value;
                            }
                        }
                    }

                    if (payStructurePayUnitWithNavigationProperty.PayUnit.PayUnitType == PayUnitType.PositionAttendance)
                    {
                        if (input.PositionAttendanceDueDays != null)
                        {
                            if (input.PositionAttendanceDays != null)
                            {
                                factor = input.PositionAttendanceDays.Value / input.PositionAttendanceDueDays.Value;
                            }
                        }
                    }
                }

                // Due normally stays at BaseAmount. Only units with KeepDueSameAsActual get Due
                // equal to BaseAmount times the final factor, which matches ActualPaid.
                if (payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.KeepDueSameAsActual)
                {
                    payItem.Due = payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.BaseAmount * factor;
                }

                payItem.Factor = factor;
                // For example, BaseAmount 3000 with factor 1 gives ActualPaid 3000, and with
                // factor 0.5 it gives 1500.
                payItem.ActualPaid = payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.BaseAmount * factor;
                payItem.PayUnitId = payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.PayUnitId;
                payItem.PayStructurePayUnitId = payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.Id;
                payItem.SalaryId = salary.Id;
                payItem.TenantId = salary.TenantId;
                payItem.Salary = salary;

                // Units flagged NotIncludedInTotal are still stored as pay items but add nothing
                // to either salary total; a deduction only comes off ActualPaid, below.
                if (!payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.NotIncludedInTotal && !payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.IsDeduction)
                {
                    salaryAbsolutePaid += payItem.ActualPaid;
                    salaryActualPaid += payItem.ActualPaid;
                }

                // Deductions are made negative whatever the sign of BaseAmount or factor. They
                // lower ActualPaid even when NotIncludedInTotal is also set. For example, a 200
                // deduction on 3000 of earnings gives SalaryBeforeTax 3000 and ActualPaid 2800.
                if (payStructurePayUnitWithNavigationProperty.PayStructurePayUnit.IsDeduction)
                {
                    payItem.Due = -Math.Abs(payItem.Due);
                    payItem.ActualPaid = -Math.Abs(payItem.ActualPaid);

                    var deductionTotal = -Math.Abs(payItem.ActualPaid);
                    salaryActualPaid += deductionTotal;
                }

                payItems.Add(payItem);
            }

            // A difference line is added only when a planned cost is given and it differs from the
            // structure's total pay. For example, planned 5000 against a structure total of 4800
            // adds a line of 200, and planned 4500 adds a line of -300.
            if (plannedCost != 0 && structurePaymentAmount != plannedCost)
            {
                var difference = plannedCost - structurePaymentAmount;
                var differencePayItem = new PayItem(GuidGenerator.Create(),
                    name: L["CompleteAnnualEstimatedCostDifferenceValue"], // string name,
                    baseAmount: difference, // decimal baseAmount = default,
                    factor: decimal.One, // decimal factor = default,
                    due: difference, // decimal due = default,
                    actualPaid: difference, // decimal actualPaid = default,
                    displayOrder: i++ // int displayOrder = default
                );

                differencePayItem.SalaryId = salary.Id;
                differencePayItem.TenantId = salary.TenantId;
                differencePayItem.Salary = salary;

                // The first pay unit of type Difference, if any, is linked to the line; if there
                // is none, PayUnitId stays unset. A difference line never gets a
                // PayStructurePayUnitId, so UpdateAsync adds its stored amount unchanged.
                var queryable = await _payUnitRepository.GetQueryableAsync();
                var payUnit = await AsyncExecuter.FirstOrDefaultAsync(queryable.Where(x => x.PayUnitType == PayUnitType.Difference));

                if (payUnit != null)
                {
                    differencePayItem.PayUnitId = payUnit.Id;
                }

                payItems.Add(differencePayItem);

                // The difference, positive or negative, goes into both totals.
                salaryAbsolutePaid += differencePayItem.ActualPaid;
                salaryActualPaid += differencePayItem.ActualPaid;
            }
        }
        else if (isPayAgain)
        {
            // A repeat payment skips the structure units entirely. Its only pay item is the unpaid
            // remainder worked out above, so both totals equal PlannedCost, and the line is
            // written even when that remainder is zero or negative.
            var difference = plannedCost;
            var differencePayItem = new PayItem(GuidGenerator.Create(),
                name: L["CompleteAnnualEstimatedCostDifferenceValue"], // string name,
                baseAmount: difference, // decimal baseAmount = default,
                factor: decimal.One, // decimal factor = default,
                due: difference, // decimal due = default,
                actualPaid: difference, // decimal actualPaid = default,
                displayOrder: i++ // int displayOrder = default
            );

            differencePayItem.SalaryId = salary.Id;
            differencePayItem.TenantId = salary.TenantId;
            differencePayItem.Salary = salary;

            var queryable = await _payUnitRepository.GetQueryableAsync();
            var payUnit = await AsyncExecuter.FirstOrDefaultAsync(queryable.Where(x => x.PayUnitType == PayUnitType.Difference));

            if (payUnit != null)
            {
                differencePayItem.PayUnitId = payUnit.Id;
            }

            payItems.Add(differencePayItem);

            salaryAbsolutePaid += differencePayItem.ActualPaid;
            salaryActualPaid += differencePayItem.ActualPaid;
        }

        // The items are saved before the totals are written back to the salary in a second update.
        await _payItemRepository.InsertManyAsync(payItems, autoSave: true);

        salary.SalaryBeforeTax = salaryAbsolutePaid;
        salary.ActualPaid = salaryActualPaid;

        await _salaryRepository.UpdateAsync(salary, autoSave: true);

        // Carries the newly computed totals and, like the delete event, is sent only when the unit
        // of work completes.
        await _distributedEventBus.PublishAsync(new SalaryAmountChangedEto
        {
            TenantId = salary.TenantId,
            StaffId = salary.StaffId ?? Guid.Empty,
            PayStructureId = salary.PayStructureId ?? Guid.Empty,
            SalaryId = salary.Id,
            SalaryDate = salary.SalaryDate,
            SalaryPaidTime = salary.Date,
            SalaryBeforeTax = salary.SalaryBeforeTax,
            ActualPaid = salary.ActualPaid,
            PlannedCost = salary.PlannedCost
        }, onUnitOfWorkComplete: true);


        return ObjectMapper.Map<Salary, SalaryDto>(salary);
    }

    /// <summary>
    /// Recalculates an existing salary from its stored pay items. The pay structure's units are not
    /// read again, so no items are added or dropped.
    /// </summary>
    [Authorize(SchoolPermissions.Salaries.Edit)]
    public virtual async Task<SalaryDto> UpdateAsync(Guid id, SalaryUpdateDto input)
    {
        // Guid.Empty is replaced by the default value before mapping, so an empty id and an
        // omitted payment method map the same way.
        if (input.PaymentMethodId == Guid.Empty)
        {
            input.PaymentMethodId = default;
        }

        var salary = await _salaryRepository.GetAsync(id);

        // SerialNumber is saved and restored around the mapping, so an update cannot change it.
        var serialNumber = salary.SerialNumber;
        ObjectMapper.Map(input, salary);
        salary.SerialNumber = serialNumber;
        var queryable = (await _payItemRepository.GetQueryableAsync()).Where(x => x.SalaryId == id);
        var payItems = await AsyncExecuter.ToListAsync(queryable); //SalaryPayItems

        decimal salaryActualPaid = default;
        decimal salaryAbsolutePaid = default;
        foreach (var payItem in payItems)
        {
            // Items tied to both a structure unit and a pay unit are rescaled from their stored
            // BaseAmount and the unit's current flags. Any other item, such as a difference line,
            // adds its stored ActualPaid to both totals as it is.
            if (payItem.PayStructurePayUnitId != null && payItem.PayUnitId != null)
            {
                // The factor rules match CreateAsync, but the starting factor is the item's stored
                // one. Without new attendance values, a recalculation repeats the earlier result.
                var factor = payItem.Factor;
                // Two lookups are made per item, and GetAsync fails if the structure unit or pay
                // unit has since been deleted.
                var payStructurePayUnit =
                    await _payStructurePayUnitRepository.GetAsync(payItem.PayStructurePayUnitId.Value);
                var payUnit = await _payUnitRepository.GetAsync(payItem.PayUnitId.Value);
                if (payStructurePayUnit.IsAutomaticallyCalculateEnabled)
                {
                    if (input.AttendanceDueDays != null)
                    {
                        if (input.AttendanceDays != null)
                        {
                            factor = input.AttendanceDays.Value / input.AttendanceDueDays.Value;
                        }
                    }

                    if (payUnit.PayUnitType == PayUnitType.Attendance)
                    {
                        if (input.AttendanceDueDays != null)
                        {
                            if (input.AttendanceDays != null)
                            {
                                factor = input.AttendanceDays.Value / input.AttendanceDueDays.Value;
                            }
                        }
                    }
                    
                    if (payUnit.PayUnitType == PayUnitType.PositionAttendance)
                    {
                        if (input.PositionAttendanceDueDays != null)
                        {
                            if (input.PositionAttendanceDays != null)
                            {
                                factor = input.PositionAttendanceDays.Value / input.PositionAttendanceDueDays.Value;
                            }
                        }
                    }
                }

                if (payStructurePayUnit.KeepDueSameAsActual)
                {
                    payItem.Due = payItem.BaseAmount * factor;
                }

                payItem.Factor = factor;


                payItem.ActualPaid = payItem.BaseAmount * factor;

                if (!payStructurePayUnit.NotIncludedInTotal && !payStructurePayUnit.IsDeduction)
                {
                    salaryAbsolutePaid += payItem.ActualPaid;
                    salaryActualPaid += payItem.ActualPaid;
                }

                // Deductions follow the CreateAsync rule: Due and ActualPaid are made negative and
                // counted only against ActualPaid.
                if (payStructurePayUnit.IsDeduction)
                {
                    payItem.Due = -Math.Abs(payItem.Due);
                    payItem.ActualPaid = -Math.Abs(payItem.ActualPaid);

                    var deductionTotal = -Math.Abs(payItem.ActualPaid);
                    salaryActualPaid += deductionTotal;
                }
            }
            else
            {
                salaryAbsolutePaid += payItem.ActualPaid;
                salaryActualPaid += payItem.ActualPaid;
            }

        }

        // Unlike the salary below, the pay items are updated without autoSave, so they are written
        // when the unit of work saves.
        await _payItemRepository.UpdateManyAsync(payItems);

        salary.SalaryBeforeTax = salaryAbsolutePaid;
        salary.ActualPaid = salaryActualPaid;

        salary = await _salaryRepository.UpdateAsync(salary, autoSave: true);
        await _distributedEventBus.PublishAsync(new SalaryAmountChangedEto
        {
            TenantId = salary.TenantId,
            StaffId = salary.StaffId ?? Guid.Empty,
            PayStructureId = salary.PayStructureId ?? Guid.Empty,
            SalaryId = salary.Id,
            SalaryDate = salary.SalaryDate,
            SalaryPaidTime = salary.Date,
            SalaryBeforeTax = salary.SalaryBeforeTax,
            ActualPaid = salary.ActualPaid,
            PlannedCost = salary.PlannedCost
        }, onUnitOfWorkComplete: true);

        return ObjectMapper.Map<Salary, SalaryDto>(salary);
    }


    /// <summary>
    /// Fetches one page of up to MaxMaxResultCount payment methods sorted by DisplayOrder. Methods
    /// past that cap are not returned, so GetSummaryAsync does not count their salaries.
    /// </summary>
    private async Task<List<PaymentMethodDto>> GetAllPaymentMethodsAsync()
    {
        var input = new GetPaymentMethodsInput();
        input.MaxResultCount = PagedAndSortedResultRequestDto.MaxMaxResultCount;
        input.Sorting = "DisplayOrder ASC";

        var fmPaymentData = await _paymentMethodAppService.GetListAsync(input);
        return fmPaymentData.Items.ToList();
    }
}
