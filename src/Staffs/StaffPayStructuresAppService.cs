/*
 * Manages staff pay-structure entries: dated cost records that link a staff member to a pay
 * structure and carry estimated, current and actual costs plus a paid flag. Reads return filtered
 * pages, grand totals over all matches, or lookups for staff and pay structures. Writes price an
 * entry from the pay structure manager's total pay amount, then look for the first fiscal year
 * that fully contains the entry's dates and the staff member's annual cost record in that year.
 * When both are found, a StaffPayCostChangedEto carrying the year bounds and the annual cost id is
 * published on the distributed event bus. The annual plan methods either create one entry per
 * fiscal-year month or spread the remaining annual estimate over the unpaid, unlocked entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Zaltavan.School.Permissions;
using Zaltavan.School.Salaries;
using Zaltavan.School.Shared;
using Zaltavan.FM.FiscalYears;

namespace Zaltavan.School.Staffs
{
    /// <summary>
    /// With remote service disabled, ABP does not expose this class as an HTTP API on its own. The
    /// class-level policy applies to every method, so the write methods need both the default
    /// permission and their own Create, Edit or Delete permission, while
    /// GetEstimatedAnnualPayAmountAsync needs only the default one.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.StaffPayStructures.Default)]
    public class StaffPayStructuresAppService :  SchoolAppService, IStaffPayStructuresAppService
    {
        /// <summary>
        /// The staff and annual cost repositories are only read here; the annual cost row found for
        /// a staff member and fiscal year supplies the id carried by each published event.
        /// </summary>
        private readonly IStaffPayStructureRepository _staffPayStructureRepository;
        private readonly IRepository<Staff, Guid> _staffRepository;
        private readonly IRepository<PayStructure, Guid> _payStructureRepository;
        private readonly ISalaryRepository _salaryRepository;
        private readonly IStaffAnnualCostRepository _staffAnnualCostRepository;
        /// <summary>
        /// Fiscal years come from another module's application service rather than a repository,
        /// and the full list is fetched each time an entry has to be matched to a year.
        /// </summary>
        private readonly IFiscalYearsAppService _fiscalYearsAppService;
        /// <summary>
        /// Gives the total pay amount for a pay structure in a tenant, which becomes the estimated
        /// cost of every entry created or updated here.
        /// </summary>
        private readonly IPayStructureManager _payStructureManager;
        private readonly IDistributedEventBus _distributedEventBus;


        public StaffPayStructuresAppService(
            IStaffPayStructureRepository staffPayStructureRepository,
            IRepository<Staff, Guid> staffRepository
            , IRepository<PayStructure, Guid> payStructureRepository,
            ISalaryRepository salaryRepository,
            IStaffAnnualCostRepository staffAnnualCostRepository,
            IFiscalYearsAppService fiscalYearsAppService,
            IPayStructureManager payStructureManager,
            IDistributedEventBus distributedEventBus)
        {
            _staffPayStructureRepository = staffPayStructureRepository;
            _staffRepository = staffRepository;
            _payStructureRepository = payStructureRepository;
            _salaryRepository = salaryRepository;
            _staffAnnualCostRepository = staffAnnualCostRepository;
            _fiscalYearsAppService = fiscalYearsAppService;
            _distributedEventBus = distributedEventBus;
            _payStructureManager = payStructureManager;
        }

        /// <summary>
        /// Page data and total count come from two repository calls with the same filters, so the
        /// count covers all matches while the items cover only the requested page.
        /// </summary>
        public virtual async Task<PagedResultDto<StaffPayStructureWithNavigationPropertiesDto>> GetListAsync(GetStaffPayStructuresInput input)
        {
            var totalCount = await _staffPayStructureRepository.GetCountAsync(input.FilterText, input.BeginDateMin, input.BeginDateMax, input.EndDateMin, input.EndDateMax, input.EstimatedCostMin, input.EstimatedCostMax, input.IsPaid, input.PaidTimeMin, input.PaidTimeMax, input.SalaryDateMin, input.SalaryDateMax, input.ActualCostMin, input.ActualCostMax, input.CurrentCostMin, input.CurrentCostMax, input.LockCurrentCost, input.StaffId, input.PayStructureId);
            var items = await _staffPayStructureRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.BeginDateMin, input.BeginDateMax, input.EndDateMin, input.EndDateMax, input.EstimatedCostMin, input.EstimatedCostMax, input.IsPaid, input.PaidTimeMin, input.PaidTimeMax, input.SalaryDateMin, input.SalaryDateMax, input.ActualCostMin, input.ActualCostMax, input.CurrentCostMin, input.CurrentCostMax, input.LockCurrentCost, input.StaffId, input.PayStructureId, input.Sorting, input.MaxResultCount, input.SkipCount);

            var result = ObjectMapper.Map<List<StaffPayStructureWithNavigationProperties>, List<StaffPayStructureWithNavigationPropertiesDto>>(items);

            // Each paid entry that has a salary date gets the salary rows of the same staff member
            // on that exact date attached to its DTO, at the cost of one query per such entry.
            // Unpaid entries and entries without a salary date keep whatever the mapper left in
            // Salaries.
            foreach (var item in result)
            {
                if (item.StaffPayStructure.IsPaid)
                {
                    if (item.StaffPayStructure.SalaryDate.HasValue)
                    {
                        var salaries = await (await _salaryRepository.GetQueryableAsync()).Where(x => x.StaffId == item.StaffPayStructure.StaffId
                                                                                       && x.SalaryDate == item.StaffPayStructure.SalaryDate).ToDynamicListAsync<Salary>();
                        item.Salaries = ObjectMapper.Map<List<Salary>, List<SalaryDto>>(salaries);
                    }
                }
            }

            return new PagedResultDto<StaffPayStructureWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = result
            };
        }

        /// <summary>
        /// This changes the caller's input object, so the same input reused afterwards for
        /// GetListAsync would no longer be paged.
        /// </summary>
        public virtual async Task<StaffPayStructureSummaryDto> GetSummaryAsync(GetStaffPayStructuresInput input)
        {
            // The summary must cover every matching entry, not one page, so the page size is
            // raised to the maximum and the caller's SkipCount is dropped.
            input.MaxResultCount = int.MaxValue;
            input.SkipCount = 0;
            var items = await _staffPayStructureRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.BeginDateMin, input.BeginDateMax, input.EndDateMin, input.EndDateMax, input.EstimatedCostMin, input.EstimatedCostMax, input.IsPaid, input.PaidTimeMin, input.PaidTimeMax, input.SalaryDateMin, input.SalaryDateMax, input.ActualCostMin, input.ActualCostMax, input.CurrentCostMin, input.CurrentCostMax, input.LockCurrentCost, input.StaffId, input.PayStructureId, input.Sorting, input.MaxResultCount, input.SkipCount);

            var result = ObjectMapper.Map<List<StaffPayStructureWithNavigationProperties>, List<StaffPayStructureWithNavigationPropertiesDto>>(items);
            decimal estimatedCostSubTotal = 0;
            decimal currentCostSubTotal = 0;
            decimal actualCostSubTotal = 0;

            // The three sums run over the mapped DTOs; with no matching entries all three
            // subtotals stay zero.
            foreach (var item in result)
            {
                estimatedCostSubTotal += item.StaffPayStructure.EstimatedCost;
                currentCostSubTotal += item.StaffPayStructure.CurrentCost;
                actualCostSubTotal += item.StaffPayStructure.ActualCost;
            }
            return new StaffPayStructureSummaryDto()
            {
                EstimatedCostSubTotal = estimatedCostSubTotal,
                CurrentCostSubTotal = currentCostSubTotal,
                ActualCostSubTotal = actualCostSubTotal,
            };
        }
        public virtual async Task<StaffPayStructureWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return ObjectMapper.Map<StaffPayStructureWithNavigationProperties, StaffPayStructureWithNavigationPropertiesDto>
                (await _staffPayStructureRepository.GetWithNavigationPropertiesAsync(id));
        }

        public virtual async Task<StaffPayStructureDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<StaffPayStructure, StaffPayStructureDto>(await _staffPayStructureRepository.GetAsync(id));
        }

        /// <summary>
        /// Only staff without a departure date are offered. A filter matches if it occurs anywhere
        /// in the full name, the name or the surname, and a blank filter returns all current staff.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
        {
            var query = (await _staffRepository.GetQueryableAsync())
                    .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                        x => (x.FullName != null && x.FullName.Contains(input.Filter))
                        || (x.Name != null && x.Name.Contains(input.Filter))
                        || (x.Surname != null && x.Surname.Contains(input.Filter)))
                    .Where(x => x.DepartureDate == null)
                ;
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Staff>();
            // The count is taken from the filtered query before paging, so TotalCount reports
            // every match and not just the returned page.
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Staff>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// A blank or whitespace filter skips the name condition and lists every pay structure,
        /// page by page.
        /// </summary>
        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetPayStructureLookupAsync(LookupRequestDto input)
        {
            var query = (await _payStructureRepository.GetQueryableAsync())
                    .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                        x => (x.Name != null && x.Name.Contains(input.Filter)));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<PayStructure>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<PayStructure>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize(SchoolPermissions.StaffPayStructures.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            // The entry is loaded before it is deleted because its staff id, tenant and dates are
            // still needed afterwards to find the fiscal year and the annual cost to report on.
            var staffPayStructure = await _staffPayStructureRepository.GetAsync(id);
            await _staffPayStructureRepository.DeleteAsync(id);

            var fiscalYears = await _fiscalYearsAppService.GetListAsync(new GetFiscalYearsInput());
            // A fiscal year matches only if it contains both the begin and end date; an entry that
            // spans two fiscal years matches none, and then no event is published.
            var fiscalYear = fiscalYears.Items.Where(x => x.StartDate <= staffPayStructure.BeginDate && x.EndDate >= staffPayStructure.EndDate).FirstOrDefault();
            if (fiscalYear != null)
            {
                var staffAnnualCost = (await _staffAnnualCostRepository.GetQueryableAsync()).Where(x => x.FiscalYearId == fiscalYear.Id
                                                       && x.StaffId == staffPayStructure.StaffId
                ).FirstOrDefault();
                if (staffAnnualCost != null)
                {
                    await _distributedEventBus.PublishAsync(new StaffPayCostChangedEto()
                    {
                        TenantId = staffPayStructure.TenantId,
                        StaffId = staffPayStructure.StaffId,
                        AnnualStartDate = fiscalYear.StartDate,
                        AnnualEndDate = fiscalYear.EndDate,
                        StaffAnnualCostId = staffAnnualCost.Id
                    });
                }
            }
        }

        [Authorize(SchoolPermissions.StaffPayStructures.Create)]
        public virtual async Task<StaffPayStructureDto> CreateAsync(StaffPayStructureCreateDto input)
        {
            // An empty Guid counts as missing, so both ids are checked before the pay structure is
            // loaded; a pay structure id that does not exist fails inside GetAsync instead.
            if (input.StaffId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]]);
            }
            if (input.PayStructureId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["PayStructure"]]);
            }

            var payStructure = await _payStructureRepository.GetAsync(input.PayStructureId);
            var payStructureTotalPaymentAmount = await _payStructureManager.GetTotalPayAmount(CurrentTenant.Id, payStructure.Id);

            var staffPayStructure = ObjectMapper.Map<StaffPayStructureCreateDto, StaffPayStructure>(input);
            // Both estimated and current cost are set to the pay structure's total, replacing any
            // values the mapping took from the input, so a new entry starts with its current cost
            // equal to its estimate.
            staffPayStructure.TenantId = CurrentTenant.Id;
            staffPayStructure.EstimatedCost = payStructureTotalPaymentAmount;
            staffPayStructure.CurrentCost = payStructureTotalPaymentAmount;
            staffPayStructure = await _staffPayStructureRepository.InsertAsync(staffPayStructure);

            var fiscalYears = await _fiscalYearsAppService.GetListAsync(new GetFiscalYearsInput());
            // The year is matched on the stored entry, but the annual cost lookup below uses
            // input.StaffId; after the mapping both hold the same staff id.
            var fiscalYear = fiscalYears.Items.Where(x => x.StartDate <= staffPayStructure.BeginDate && x.EndDate >= staffPayStructure.EndDate).FirstOrDefault();
            if (fiscalYear != null)
            {
                var staffAnnualCost = (await _staffAnnualCostRepository.GetQueryableAsync()).Where(x => x.FiscalYearId == fiscalYear.Id
                                                       && x.StaffId == input.StaffId
                ).FirstOrDefault();
                if (staffAnnualCost != null)
                {
                    await _distributedEventBus.PublishAsync(new StaffPayCostChangedEto()
                    {
                        TenantId = staffPayStructure.TenantId,
                        StaffId = staffPayStructure.StaffId,
                        AnnualStartDate = fiscalYear.StartDate,
                        AnnualEndDate = fiscalYear.EndDate,
                        StaffAnnualCostId = staffAnnualCost.Id
                    });
                }
            }

            return ObjectMapper.Map<StaffPayStructure, StaffPayStructureDto>(staffPayStructure);
        }

        [Authorize(SchoolPermissions.StaffPayStructures.Edit)]
        public virtual async Task<StaffPayStructureDto> UpdateAsync(Guid id, StaffPayStructureUpdateDto input)
        {
            if (input.StaffId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]]);
            }
            if (input.PayStructureId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["PayStructure"]]);
            }

            var payStructure = await _payStructureRepository.GetAsync(input.PayStructureId);
            var payStructureTotalPaymentAmount = await _payStructureManager.GetTotalPayAmount(CurrentTenant.Id, payStructure.Id);

            // The previous staff id and dates have to be captured before the mapping, because
            // ObjectMapper.Map writes the input into this same entity instance.
            var staffPayStructure = await _staffPayStructureRepository.GetAsync(id);
            var (previousStaffId, previousBeginDate, previousEndDate) = (staffPayStructure.StaffId, staffPayStructure.BeginDate, staffPayStructure.EndDate);
            ObjectMapper.Map(input, staffPayStructure);
            // Only the estimated cost is recomputed from the pay structure; the current cost keeps
            // whatever the mapping from the input left in it.
            staffPayStructure.EstimatedCost = payStructureTotalPaymentAmount;
            staffPayStructure = await _staffPayStructureRepository.UpdateAsync(staffPayStructure);

            var fiscalYears = await _fiscalYearsAppService.GetListAsync(new GetFiscalYearsInput());
            var fiscalYear = fiscalYears.Items.Where(x => x.StartDate <= staffPayStructure.BeginDate && x.EndDate >= staffPayStructure.EndDate).FirstOrDefault();
            if (fiscalYear != null)
            {
                var staffAnnualCost = (await _staffAnnualCostRepository.GetQueryableAsync()).Where(x => x.FiscalYearId == fiscalYear.Id
                                                       && x.StaffId == input.StaffId
                ).FirstOrDefault();
                if (staffAnnualCost != null)
                {
                    await _distributedEventBus.PublishAsync(new StaffPayCostChangedEto()
                    {
                        TenantId = staffPayStructure.TenantId,
                        StaffId = staffPayStructure.StaffId,
                        AnnualStartDate = fiscalYear.StartDate,
                        AnnualEndDate = fiscalYear.EndDate,
                        StaffAnnualCostId = staffAnnualCost.Id
                    });
                }
            }

            // An entry moved to another staff member or fiscal year also changes the cost of the
            // one it left.
            var previousFiscalYear = fiscalYears.Items.Where(x => x.StartDate <= previousBeginDate && x.EndDate >= previousEndDate).FirstOrDefault();
            // A second event goes to the former staff member or fiscal year only when something
            // actually moved. If the entry now matches no fiscal year, fiscalYear?.Id is null and
            // so differs from the previous id, and the former year is still notified. When neither
            // staff nor year changed, only the first event is sent.
            if (previousFiscalYear != null && (previousStaffId != staffPayStructure.StaffId || previousFiscalYear.Id != fiscalYear?.Id))
            {
                var previousAnnualCost = (await _staffAnnualCostRepository.GetQueryableAsync()).Where(x => x.FiscalYearId == previousFiscalYear.Id
                                                       && x.StaffId == previousStaffId
                ).FirstOrDefault();
                if (previousAnnualCost != null)
                {
                    await _distributedEventBus.PublishAsync(new StaffPayCostChangedEto()
                    {
                        TenantId = staffPayStructure.TenantId,
                        StaffId = previousStaffId,
                        AnnualStartDate = previousFiscalYear.StartDate,
                        AnnualEndDate = previousFiscalYear.EndDate,
                        StaffAnnualCostId = previousAnnualCost.Id
                    });
                }
            }

            return ObjectMapper.Map<StaffPayStructure, StaffPayStructureDto>(staffPayStructure);
        }

        /// <summary>
        /// Unlike CreateAsync, this path creates several entries in one call and publishes at most
        /// one event for the whole fiscal year.
        /// </summary>
        [Authorize(SchoolPermissions.StaffPayStructures.Create)]
        public virtual async Task<string> CreateAnnualPayPlanAsync(StaffAnnualPayPlanCreateDto input)
        {
            if (input.StaffId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]]);
            }
            if (input.FiscalYearId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["FiscalYear"]]);
            }
            if (input.PayStructureId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["PayStructure"]]);
            }

            var payStructure = await _payStructureRepository.GetAsync(input.PayStructureId);
            var payStructureTotalPaymentAmount = await _payStructureManager.GetTotalPayAmount(CurrentTenant.Id, payStructure.Id);

            var fiscalYear = await _fiscalYearsAppService.GetAsync(input.FiscalYearId);
            if (fiscalYear != null)
            {
                // Counts every calendar month touched by the fiscal year, both ends included. For
                // a year that starts in April and ends in March of the next year: (1 × 12) + 3 + 1
                // − 4 = 12 months.
                var monthCount = (fiscalYear.EndDate.Year - fiscalYear.StartDate.Year) * 12 + fiscalYear.EndDate.Month + 1 - fiscalYear.StartDate.Month;
                var staffPayStructures = new List<StaffPayStructure>();
                var date = fiscalYear.StartDate;
                for (int i = 0; i < monthCount; i++)
                {
                    // Each month's entry starts at the current date with its time removed and ends
                    // one day before the same day of the following month, so a start on the 1st
                    // gives whole calendar months. The same end date is passed again as the last
                    // argument, and the pay structure total is passed for both cost arguments.
                    var staffPayStructure = new StaffPayStructure(GuidGenerator.Create(),
                                                                                input.StaffId,
                                                                                input.PayStructureId,
                                                                                date.Date,
                                                                                date.AddMonths(1).AddDays(-1),
                                                                                payStructureTotalPaymentAmount,
                                                                                false, 0,
                                                                                payStructureTotalPaymentAmount,
                                                                                true,
                                                                                null,
                                                                                date.AddMonths(1).AddDays(-1));
                    staffPayStructure.TenantId = CurrentTenant.Id;
                    staffPayStructures.Add(staffPayStructure);
                    date = date.AddMonths(1);
                }

                // All monthly entries are inserted in one batch before the annual cost lookup, so
                // the published event follows the complete set of new entries.
                await _staffPayStructureRepository.InsertManyAsync(staffPayStructures);

                var staffAnnualCost = (await _staffAnnualCostRepository.GetQueryableAsync()).Where(x => x.FiscalYearId == fiscalYear.Id
                                                       && x.StaffId == input.StaffId
                ).FirstOrDefault();
                if (staffAnnualCost != null)
                {
                    await _distributedEventBus.PublishAsync(new StaffPayCostChangedEto()
                    {
                        TenantId = CurrentTenant.Id,
                        StaffId = input.StaffId,
                        AnnualStartDate = fiscalYear.StartDate,
                        AnnualEndDate = fiscalYear.EndDate,
                        StaffAnnualCostId = staffAnnualCost.Id
                    });
                }

                // The message reports the number of months created and their summed estimated cost
                // rounded to two decimals. When the fiscal year is not found, nothing is inserted
                // and the method returns an empty string.
                return L["CreatedAnnualPayPlanSucceed", monthCount, Math.Round(staffPayStructures.Sum(x => x.EstimatedCost), 2)];
            }
            return string.Empty;
        }

        [Authorize(SchoolPermissions.StaffPayStructures.Edit)]
        public virtual async Task<string> UpdateAnnualPayPlanAsync(StaffAnnualPayPlanUpdateDto input)
        {
            if (input.StaffId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]]);
            }
            if (input.FiscalYearId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["FiscalYear"]]);
            }

            var fiscalYear = await _fiscalYearsAppService.GetAsync(input.FiscalYearId);
            if (fiscalYear != null)
            {
                // Only entries whose whole date range lies inside the fiscal year are picked up,
                // the same containment rule that write methods use when they match a year.
                var staffPayStructures = await AsyncExecuter.ToListAsync((await _staffPayStructureRepository.GetQueryableAsync())
                                         .Where(x => x.StaffId == input.StaffId && x.BeginDate >= fiscalYear.StartDate && x.EndDate <= fiscalYear.EndDate));

                var totalCurrentCost = staffPayStructures.Sum(x => x.CurrentCost);
                var staffAnnualCost = (await _staffAnnualCostRepository.GetQueryableAsync()).Where(x => x.FiscalYearId == fiscalYear.Id
                                                     && x.StaffId == input.StaffId
                ).FirstOrDefault();
                var notPaidPayStaffPayStructures = staffPayStructures.Where(x => x.IsPaid == false);
                // Only unpaid entries without a locked current cost share the remaining amount,
                // and this count is reported in the result message even when nothing gets
                // reallocated.
                int reallocatePendingPayStaffPayStructureCount = notPaidPayStaffPayStructures.Where(x => x.LockCurrentCost == false).Count();
                decimal reallocatePendingPayCost = 0;

                if (staffAnnualCost != null)
                {
                    var paidPayStaffPayStructuresTotalCurrentCost = staffPayStructures.Where(x => x.IsPaid == true).Sum(x => x.CurrentCost);
                    var notPendingReallocatePayStaffPayStructuresTotalCurrentCost = staffPayStructures.Where(x => x.IsPaid == false && x.LockCurrentCost == true).Sum(x => x.CurrentCost);
                    // What is left to spread is the annual estimate minus what is already settled:
                    // the current cost of paid entries and of locked unpaid ones. For example, an
                    // annual estimate of 12000, paid entries totalling 5000 and locked unpaid
                    // entries totalling 1000 leave 6000. Without an annual cost record, the amount
                    // stays 0.
                    reallocatePendingPayCost = staffAnnualCost.EstimatedCost - paidPayStaffPayStructuresTotalCurrentCost - notPendingReallocatePayStaffPayStructuresTotalCurrentCost;
                    if (reallocatePendingPayCost != 0 && reallocatePendingPayStaffPayStructureCount != 0)
                    {
                        // The amount is split evenly with decimal division, so 6000 over 3 entries
                        // gives 2000 each. An amount that does not divide exactly, such as 1000
                        // over 3, gives each entry 333.33… and the parts may differ from the total
                        // in the last decimal places.
                        var payCost = reallocatePendingPayCost / reallocatePendingPayStaffPayStructureCount;
                        foreach (var item in notPaidPayStaffPayStructures)
                        {
                            if (item.LockCurrentCost == false)
                            {
                                item.CurrentCost = payCost;
                            }
                        }
                        // The whole unpaid set is passed to the update, locked entries included,
                        // although only the unlocked ones had their current cost changed.
                        await _staffPayStructureRepository.UpdateManyAsync(notPaidPayStaffPayStructures);

                        await _distributedEventBus.PublishAsync(new StaffPayCostChangedEto()
                        {
                            TenantId = CurrentTenant.Id,
                            StaffId = input.StaffId,
                            AnnualStartDate = fiscalYear.StartDate,
                            AnnualEndDate = fiscalYear.EndDate,
                            StaffAnnualCostId = staffAnnualCost.Id
                        });
                    }
                }
                // The amount in the message is the total that was to be spread before division,
                // not the per-entry share, rounded to two decimals.
                return L["UpdatedAnnualPayPlanSucceed", reallocatePendingPayStaffPayStructureCount, Math.Round(reallocatePendingPayCost, 2)];
            }
            return string.Empty;
        }

        /// <summary>
        /// Nothing is saved here; the entries are only built in memory to add up their estimates.
        /// </summary>
        public virtual async Task<decimal> GetEstimatedAnnualPayAmountAsync(StaffAnnualPayPlanCreateDto input)
        {
            if (input.StaffId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]]);
            }
            if (input.FiscalYearId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["FiscalYear"]]);
            }
            if (input.PayStructureId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["PayStructure"]]);
            }

            var payStructure = await _payStructureRepository.GetAsync(input.PayStructureId);
            var payStructureTotalPaymentAmount = await _payStructureManager.GetTotalPayAmount(CurrentTenant.Id, payStructure.Id);

            var fiscalYear = await _fiscalYearsAppService.GetAsync(input.FiscalYearId);
            if (fiscalYear != null)
            {
                var monthCount = (fiscalYear.EndDate.Year - fiscalYear.StartDate.Year) * 12 + fiscalYear.EndDate.Month + 1 - fiscalYear.StartDate.Month;
                var staffPayStructures = new List<StaffPayStructure>();
                var date = fiscalYear.StartDate;
                for (int i = 0; i < monthCount; i++)
                {
                    // The dates set on each entry have no effect on the result, which is always
                    // monthCount times the pay structure total; for 12 months at 1500 it returns
                    // 18000.
                    date = date.AddMonths(i);
                    var staffPayStructure = new StaffPayStructure
                    {
                        BeginDate = date.Date,
                        EndDate = date.AddMonths(1).AddDays(-1),
                        SalaryDate = date.AddMonths(1).AddDays(-1),
                        EstimatedCost = payStructureTotalPaymentAmount,
                        IsPaid = false,
                        TenantId = CurrentTenant.Id
                    };
                    staffPayStructures.Add(staffPayStructure);
                }
                return staffPayStructures.Sum(x => x.EstimatedCost);
            }
            // A fiscal year that GetAsync does not return gives an estimate of zero rather than an
            // error.
            return 0;
        }
    }
}
