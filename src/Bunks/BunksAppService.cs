/*
 * Manages bunks that sit in rooms and may hold one assigned identity user, linked to a student or
 * staff record, with a state and check-in and check-out times. The list and detail reads load
 * bunks with navigation properties and add a resident name built from the identity user. Two
 * lookup methods page through rooms and identity users. Create and update reject an empty user or
 * room id, check uniqueness and the one-bunk-per-user rule through the bunk manager, save with
 * autoSave, then publish a BunkUserChangedEto with the current and previous user, student and
 * staff ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Zaltavan.School.Permissions;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Zaltavan.School.Rooms;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;
using Zaltavan.School.Staffs;
using Volo.Abp;
using Volo.Abp.MultiTenancy;
using Volo.Abp.EventBus.Distributed;

namespace Zaltavan.School.Bunks
{

    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.Bunks.Default)]
    public class BunksAppService : SchoolAppService, IBunksAppService
    {
        private readonly IBunkRepository _bunkRepository;
        private readonly IRepository<Room, Guid> _roomRepository;
        private readonly IRepository<IdentityUser, Guid> _appUserRepository;
        private readonly IStudentRepository _studentRepository;
        private readonly IStaffRepository _staffRepository;
        private readonly IBunkManager _bunkManager;
        private readonly IDistributedEventBus _distributedEventBus;

        public BunksAppService(IBunkRepository bunkRepository, IRepository<Room, Guid> roomRepository, IRepository<IdentityUser, Guid> appUserRepository, IStudentRepository studentRepository, IStaffRepository staffRepository, IBunkManager bunkManager, IDistributedEventBus distributedEventBus)
        {
            _bunkRepository = bunkRepository;
            _roomRepository = roomRepository;
            _appUserRepository = appUserRepository;
            _studentRepository = studentRepository;
            _staffRepository = staffRepository;
            _bunkManager = bunkManager;
            _distributedEventBus = distributedEventBus;
        }

        public virtual async Task<PagedResultDto<BunkWithNavigationPropertiesDto>> GetListAsync(GetBunksInput input)
        {
            // Count and page share every filter. Only the page query takes sorting, skip and take,
            // so TotalCount reports all matching bunks.
            var totalCount = await _bunkRepository.GetCountAsync(input.FilterText, input.Number, input.Name, input.Description, input.UserId, input.StudentId, input.StaffId, input.State, input.CheckinTimeMin, input.CheckinTimeMax, input.CheckoutTimeMin, input.CheckoutTimeMax, input.RoomId);
            var items = await _bunkRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Number, input.Name, input.Description, input.UserId, input.StudentId, input.StaffId, input.State, input.CheckinTimeMin, input.CheckinTimeMax, input.CheckoutTimeMin, input.CheckoutTimeMax, input.RoomId, input.Sorting, input.MaxResultCount, input.SkipCount);

            var result = ObjectMapper.Map<List<BunkWithNavigationProperties>, List<BunkWithNavigationPropertiesDto>>(items);

            // Each row that has a UserId costs its own user query, so a page of 10 occupied bunks
            // issues 10 extra lookups.
            foreach (var item in result)
            {
                if (item.Bunk.UserId.HasValue)
                {
                    var appUser = await _appUserRepository.FirstOrDefaultAsync(x => x.Id == item.Bunk.UserId.Value);
                    // Surname and Name are joined with no separator: Surname "Li" and Name "Wei"
                    // give "LiWei". If no user is found, both parts are null and the concatenation
                    // yields an empty string.
                    item.ResidentName = appUser?.Surname + appUser?.Name;
                }
            }

            return new PagedResultDto<BunkWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = result
            };
        }

        public virtual async Task<BunkWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            var bunk = ObjectMapper.Map<BunkWithNavigationProperties, BunkWithNavigationPropertiesDto>(await _bunkRepository.GetWithNavigationPropertiesAsync(id));

            // Applies the same resident-name rule as the list, so the detail and list views show
            // the same name.
            if (bunk.Bunk.UserId.HasValue)
            {
                var appUser = await _appUserRepository.FirstOrDefaultAsync(x => x.Id == bunk.Bunk.UserId.Value);
                bunk.ResidentName = appUser?.Surname + appUser?.Name;
            }
           
            return bunk;
        }

        /// <summary>
        /// Returns the plain bunk DTO, with no navigation properties and no resident name.
        /// </summary>
        public virtual async Task<BunkDto> GetAsync(Guid id)
        {
            var bunk = await _bunkRepository.GetAsync(id);
            return ObjectMapper.Map<Bunk, BunkDto>(bunk);
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetRoomLookupAsync(LookupRequestDto input)
        {
            // Matches on a substring of the room name. With a blank filter, every room is
            // included, even those with a null name.
            var query = (await _roomRepository.GetQueryableAsync()).WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Name != null && x.Name.Contains(input.Filter));

            // PageBy applies skip and take. The count below runs synchronously on the unpaged
            // filtered query, so TotalCount covers every matching room.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Room>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Room>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            // Because && binds tighter than ||, each null check pairs with its own Contains. The
            // last clause matches Surname+Name joined in the same order as ResidentName, so the
            // filter "LiWei" finds the user listed as "LiWei".
            var query = (await _appUserRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), 
                            x => x.UserName != null && x.UserName.Contains(input.Filter) 
                            || x.Name != null && x.Name.Contains(input.Filter)
                            || x.Surname != null && x.Surname.Contains(input.Filter)
                            || (x.Surname != null && x.Name !=null && (x.Surname + x.Name).Contains(input.Filter)));
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize(SchoolPermissions.Bunks.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _bunkRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Bunks.Create)]
        public virtual async Task<BunkDto> CreateAsync(BunkCreateDto input)
        {
            // UserId is optional, but a present Guid.Empty counts as missing rather than
            // unassigned and is rejected.
            if (input.UserId.HasValue && input.UserId.Value == Guid.Empty)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["User"]]);
            }
            // For a Guid, default is Guid.Empty, so an unset room id is rejected.
            if (input.RoomId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Room"]]);
            }

            var bunk = ObjectMapper.Map<BunkCreateDto, Bunk>(input);

            // The uniqueness test takes the tenant, number, name and room of the mapped bunk.
            // Which combination counts as a duplicate is decided inside the bunk manager.
            if (await _bunkManager.IsExistingAsync(CurrentTenant.Id, bunk.Number, bunk.Name, bunk.RoomId))
            {
                throw new UserFriendlyException(L["BunkIsExisting", bunk.Number, bunk.Name]);
            }

            // 该用户是否已分配床位
            if (bunk.UserId.HasValue && await _bunkManager.IsUserAssignedAsync(CurrentTenant.Id, bunk.UserId.Value))
            {
                // Runs only when a user is given, so a bunk with no user never trips the one-bunk
                // rule.
                throw new UserFriendlyException(L["UserAlreadyAssignedABunk"]);
            }

            if (input.UserId.HasValue)
            {
                // Any assigned user forces the Occupied state and overrides the state in the
                // input. Without a user, the mapped state is kept.
                bunk.State = BunkStatus.Occupied;
            }

            bunk.TenantId = CurrentTenant.Id;
            // Saved before publishing, so the event carries the stored Id. The previous ids in the
            // event are null because the bunk is new.
            bunk = await _bunkRepository.InsertAsync(bunk,autoSave:true);

            //Note:Publish event to update fm index of bunk
            await _distributedEventBus.PublishAsync(new BunkUserChangedEto()
                {
                    TenantId = bunk.TenantId,
                    BunkId = bunk.Id,
                    RoomId = bunk.RoomId,
                    UserId = bunk.UserId,
                    PreviousUserId = null,
                    StudentId = bunk.StudentId,
                    PreviousStudentId = null,
                    StaffId = bunk.StaffId,
                    PreviousStaffId = null,
                    ChangedTime = Clock.Now
                });


            // The returned DTO comes from the saved entity, not from the input.
            return ObjectMapper.Map<Bunk, BunkDto>(bunk);
        }

        [Authorize(SchoolPermissions.Bunks.Edit)]
        public virtual async Task<BunkDto> UpdateAsync(Guid id, BunkUpdateDto input)
        {
            // Update applies the same required-field checks as create before it touches the stored
            // bunk.
            if (input.UserId.HasValue && input.UserId.Value == Guid.Empty)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["User"]]);
            }
            if (input.RoomId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Room"]]);
            }
            // Throws if the id is unknown, so the checks below always run against an existing
            // bunk.
            var bunk = await _bunkRepository.GetAsync(id);

            //Note：编辑床位的编号，名称时，需要校验是否存在，其他不需要校验
            if (bunk.RoomId != input.RoomId || bunk.Name != input.Name || bunk.Number != input.Number)
            {
                // The check uses the incoming number, name and room, because those are the values
                // the bunk will hold once saved.
                if (await _bunkManager.IsExistingAsync(CurrentTenant.Id, input.Number, input.Name, input.RoomId))
                {
                    throw new UserFriendlyException(L["BunkIsExisting", input.Number, input.Name]);
                }
            }

            // 该用户是否已分配床位
            if (input.UserId.HasValue && !input.IsCheckout && input.UserId != bunk.UserId && await _bunkManager.IsUserAssignedAsync(CurrentTenant.Id, input.UserId.Value))
            {
                // Skipped on checkout and when the user is unchanged, so saving a bunk with its
                // current occupant does not collide with the bunk's own assignment.
                throw new UserFriendlyException(L["UserAlreadyAssignedABunk"]);
            }

            // The old ids are captured before mapping overwrites the entity, and they feed the
            // Previous fields of the event.
            var previousUserId = bunk.UserId;
            var previousStudentId = bunk.StudentId;
            var previousStaffId = bunk.StaffId;


            if (input.IsCheckout)
            {
                // 退床时保持床位名称不变
                input.Name = bunk.Name;
                // The input is modified before mapping, so on checkout the stored number and
                // description, like the name, pass through the mapping unchanged.
                input.Number = bunk.Number;
                input.Description = bunk.Description;
            }

            ObjectMapper.Map(input, bunk);

            //Note:This code is for judging the situation of bed withdrawal
            if(input.IsCheckout)
            {
                // These assignments run after mapping, so checkout empties the times and occupant
                // links and sets the bunk Vacant, whatever the input carried.
                bunk.CheckinTime = null;
                bunk.CheckoutTime = null;
                bunk.State = BunkStatus.Vacant;
                bunk.UserId = null;
                bunk.StudentId = null;
                bunk.StaffId = null;
            }

            //Note:Associate the assigned user with student or staff information.
            if (input.UserId.HasValue && !input.IsCheckout)
            {
                // A user means Occupied unless the input asks for Maintenance. For example, input
                // State Vacant with a user saves as Occupied.
                bunk.State = BunkStatus.Occupied;
                if (input.State == BunkStatus.Maintenance)
                {
                    bunk.State = BunkStatus.Maintenance;
                }

                // Links are found by the identity user's id. If no student or staff row matches,
                // the value left by mapping stays. A user with both records gets both ids.
                var student = await _studentRepository.FirstOrDefaultAsync(x => x.AppUserId == input.UserId.Value);
                if (student != null)
                {
                    bunk.StudentId = student.Id;
                }

                var staff = await _staffRepository.FirstOrDefaultAsync(x => x.AppUserId == input.UserId.Value);
                if (staff != null)
                {
                    bunk.StaffId = staff.Id;
                }
            }

            // Check-in repeats the student and staff lookups and also sets CheckinTime. If both
            // records exist, the staff OnboardDate wins because it is assigned second.
            if (input.IsCheckin)
            {
                if (input.UserId.HasValue)
                {
                    // 学生
                    var student = await _studentRepository.FirstOrDefaultAsync(x => x.AppUserId == input.UserId.Value);
                    if (student != null)
                    {
                        bunk.StudentId = student.Id;
                        bunk.CheckinTime = student.CheckInDate;
                    }

                    // 员工
                    var staff = await _staffRepository.FirstOrDefaultAsync(x => x.AppUserId == input.UserId.Value);
                    if (staff != null)
                    {
                        bunk.StaffId = staff.Id;
                        bunk.CheckinTime = staff.OnboardDate; // 直接用入职日期作为入住时间
                    }
                }

            }

            // The event below is published after every update, even when the occupant did not
            // change, so receivers compare the current and previous ids themselves.
            bunk = await _bunkRepository.UpdateAsync(bunk,autoSave:true);

            //Note:Publish event to update fm index of bunk
            await _distributedEventBus.PublishAsync(new BunkUserChangedEto()
            {
                TenantId = bunk.TenantId,
                BunkId = bunk.Id,
                RoomId = bunk.RoomId,
                UserId = bunk.UserId,
                PreviousUserId = previousUserId,
                StudentId = bunk.StudentId,
                PreviousStudentId = previousStudentId,
                StaffId = bunk.StaffId,
                PreviousStaffId = previousStaffId,
                ChangedTime = Clock.Now
            });
            // The result is mapped from the saved entity, so it reflects the checkout and check-in
            // adjustments above.
            return ObjectMapper.Map<Bunk, BunkDto>(bunk);
        }

        


    }
}
