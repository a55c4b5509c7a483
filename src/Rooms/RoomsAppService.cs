/*
 * Serves room data and room writes for the school application, enriching each room result with its
 * bunks and the names of their residents. List, export and single-room reads map repository
 * entities to DTOs, then run one bunk query per room and one identity-user query per occupied bunk
 * to fill in resident names. Create and update save the room first with autoSave, then for two
 * usage types may ask the bunk manager to build bunks in bulk from the saved room's tenant, name,
 * id and capacity. Every method needs the Rooms.Default permission, and delete, create and edit
 * each need their own permission as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Zaltavan.School.Bunks;
using Zaltavan.School.Rooms.Exporting;
using Zaltavan.School.Buildings;
using Zaltavan.School.Shared;
using System.Linq.Expressions;
using Volo.Abp.ObjectMapping;

namespace Zaltavan.School.Rooms
{
    /// <summary>
    /// With IsEnabled false, ABP does not expose this service through its automatic remote API, so
    /// callers must reach it some other way.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.Rooms.Default)]
    public class RoomsAppService : SchoolAppService, IRoomsAppService
    {
        private readonly IRoomRepository _roomRepository;
        private readonly IRepository<Building, Guid> _buildingRepository;
        private readonly IBunkRepository _bunkRepository;
        /// <summary>
        /// Used only by CreateAsync and UpdateAsync to build a room's bunks in bulk.
        /// </summary>
        private readonly IBunkManager _bunkManager;
        private readonly IRoomBunksExcelExporter _roomBunksExcelExporter;
        /// <summary>
        /// Read only to turn a bunk's UserId into a resident name.
        /// </summary>
        private readonly IRepository<IdentityUser, Guid> _appUserRepository;
        public RoomsAppService(
            IRoomRepository roomRepository,
            IRepository<Building, Guid> buildingRepository,
            IBunkRepository bunkRepository,
            IBunkManager bunkManager,
            IRoomBunksExcelExporter roomBunksExcelExporter,
            IRepository<IdentityUser, Guid> appUserRepository
            )
        {
            _roomRepository = roomRepository;
            _buildingRepository = buildingRepository;
            _bunkRepository = bunkRepository;
            _bunkManager = bunkManager;
            _roomBunksExcelExporter = roomBunksExcelExporter;
            _appUserRepository = appUserRepository;
        }

        /// <summary>
        /// Count and page come from two repository calls with the same filters, so for 45 matching
        /// rooms with MaxResultCount 20 and SkipCount 40 the result holds totalCount 45 and 5
        /// items.
        /// </summary>
        public virtual async Task<PagedResultDto<RoomWithNavigationPropertiesDto>> GetListAsync(GetRoomsInput input)
        {
            var totalCount = await _roomRepository.GetCountAsync(input.FilterText, input.Name, input.Description, input.FloorMin, input.FloorMax, input.CapacityMin, input.CapacityMax, input.State, input.UsageType, input.OUId, input.BuildingId);
            var items = await _roomRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Description, input.FloorMin, input.FloorMax, input.CapacityMin, input.CapacityMax, input.State, input.UsageType, input.OUId, input.BuildingId, input.Sorting, input.MaxResultCount, input.SkipCount);
            var itemDtos = ObjectMapper.Map<List<RoomWithNavigationProperties>, List<RoomWithNavigationPropertiesDto>>(items);
            foreach (var item in itemDtos)
            {
                // The room id goes in the thirteenth position with every earlier filter null, and
                // int.MaxValue with 0 sit where the room query takes its page size and skip, so
                // all of the room's bunks come back unpaged.
                var bunks = await _bunkRepository.GetListWithNavigationPropertiesAsync(null,null,null,null,null,null,null,null,null,null,null,null,item.Room.Id,null,int.MaxValue,0);
                item.Bunks = ObjectMapper.Map<List<BunkWithNavigationProperties>, List<BunkWithNavigationPropertiesDto>>(bunks);
                foreach (var bunk in item.Bunks)
                {
                    if (bunk.Bunk.UserId != null)
                    {
                        // A user id that no longer exists gives a null user, and the bunk is
                        // listed without a resident name.
                        var user = await _appUserRepository.FirstOrDefaultAsync(x => x.Id == bunk.Bunk.UserId.Value);
                        // Surname and Name are joined with no separator, so "A" and "B" give "AB";
                        // a null user joins two nulls into an empty string rather than null.
                        bunk.ResidentName = user?.Surname + user?.Name;
                    }
                }
            }
            return new PagedResultDto<RoomWithNavigationPropertiesDto>(
                totalCount,
                itemDtos
            );
        }

        /// <summary>
        /// Writes into the caller's input object, so its paging values stay changed after the call;
        /// the bunk and resident enrichment repeats GetListAsync's, but no total count is taken.
        /// </summary>
        public virtual async Task<FileDto> GetListToExcelAsync(GetRoomsInput input)
        {
            // Lifts the page size and the skip so the export holds every matching room.
            input.MaxResultCount = int.MaxValue;    
            input.SkipCount = 0;
            var items = await _roomRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Description, input.FloorMin, input.FloorMax, input.CapacityMin, input.CapacityMax, input.State, input.UsageType, input.OUId, input.BuildingId, input.Sorting, input.MaxResultCount, input.SkipCount);
            var result = ObjectMapper.Map<List<RoomWithNavigationProperties>, List<RoomWithNavigationPropertiesDto>>(items);
            foreach (var item in result)
            {
                var bunks = await _bunkRepository.GetListWithNavigationPropertiesAsync(null, null, null, null, null, null, null, null, null, null, null, null, item.Room.Id, null, int.MaxValue, 0);
                item.Bunks = ObjectMapper.Map<List<BunkWithNavigationProperties>, List<BunkWithNavigationPropertiesDto>>(bunks);
                foreach (var bunk in item.Bunks)
                {
                    if (bunk.Bunk.UserId != null)
                    {
                        var user = await _appUserRepository.FirstOrDefaultAsync(x => x.Id == bunk.Bunk.UserId.Value);
                        bunk.ResidentName = user?.Surname + user?.Name;
                    }
                }
            }

            // The exporter gets DTOs whose Bunks and ResidentName values are already filled in.
            return _roomBunksExcelExporter.ExportToFile(result);
        }

        /// <summary>
        /// The single-room version of the same enrichment: one bunk query for this room, then one
        /// user query for each occupied bunk.
        /// </summary>
        public virtual async Task<RoomWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            var item = await _roomRepository.GetWithNavigationPropertiesAsync(id);
            var result =ObjectMapper.Map<RoomWithNavigationProperties, RoomWithNavigationPropertiesDto>(item);
            var bunks = await _bunkRepository.GetListWithNavigationPropertiesAsync(null, null, null, null, null, null, null, null, null, null, null, null, result.Room.Id, null, int.MaxValue, 0);
            result.Bunks = ObjectMapper.Map<List<BunkWithNavigationProperties>, List<BunkWithNavigationPropertiesDto>>(bunks);
            foreach (var bunk in result.Bunks)
            {
                if (bunk.Bunk.UserId != null)
                {
                    var user = await _appUserRepository.FirstOrDefaultAsync(x => x.Id == bunk.Bunk.UserId.Value);
                    bunk.ResidentName = user?.Surname + user?.Name;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns only the room's own fields, with no navigation properties and no bunks.
        /// </summary>
        public virtual async Task<RoomDto> GetAsync(Guid id)
        {
            var item = await _roomRepository.GetAsync(id);

            return ObjectMapper.Map<Room, RoomDto>(item);
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetBuildingLookupAsync(LookupRequestDto input)
        {
            // The name filter applies only when Filter is not blank; while it applies, buildings
            // with a null Name are left out.
            var query = (await _buildingRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.Name != null && x.Name.Contains(input.Filter!));

            // Counted on the filtered query before paging, so TotalCount covers every match and
            // not just the returned page.
            var resultCount = query.Count();
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Building>();

            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = resultCount,
                Items = ObjectMapper.Map<List<Building>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize(SchoolPermissions.Rooms.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            // Removes only the room; this method does nothing to the room's bunks.
            await _roomRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Rooms.Create)]
        public virtual async Task<RoomDto> CreateAsync(RoomCreateDto input)
        {
            var room = ObjectMapper.Map<RoomCreateDto, Room>(input);
            // The tenant is taken from the current context, whatever the DTO carries, before the
            // room is saved.
            room.TenantId = CurrentTenant.Id;
            // autoSave stores the room at once, so its Id and values are final before bunks refer
            // to it.
            room = await _roomRepository.InsertAsync(room, autoSave: true);
            // Bulk bunk creation needs both one of these two usage types and the
            // IsBatchCreateBunks flag; any other room is saved without bunks.
            if(room.UsageType==RoomUsageType.遗体停放||room.UsageType ==RoomUsageType.骨灰存放)
            {
                if(input.IsBatchCreateBunks)
                {
                    await _bunkManager.BatchCreateBunksAsync(room.TenantId,room.Name, room.Id, room.Capacity);
                }
            }
            

            return ObjectMapper.Map<Room, RoomDto>(room);
        }

        [Authorize(SchoolPermissions.Rooms.Edit)]
        public virtual async Task<RoomDto> UpdateAsync(Guid id, RoomUpdateDto input)
        {
            var room = await _roomRepository.GetAsync(id);
            // Copies the input onto the loaded entity, so fields the mapping skips keep their
            // stored values.
            ObjectMapper.Map(input, room);
            room = await _roomRepository.UpdateAsync(room, autoSave: true);
            if (room.UsageType == RoomUsageType.遗体停放 || room.UsageType == RoomUsageType.骨灰存放)
            {
                // Counts the bunks by room id alone, passed in the same thirteenth position as in
                // the list queries.
                var bunkNum = await _bunkRepository.GetCountAsync(null, null, null, null, null, null, null, null, null, null, null, null, room.Id);
                // Bunks are created only when the flag is set and the room has none, so a room
                // that keeps 4 bunks after its capacity goes from 4 to 6 gets no new bunks.
                if (input.RecreateBunksInBulk&&bunkNum==0)
                {
                    await _bunkManager.BatchCreateBunksAsync(room.TenantId, room.Name, room.Id, room.Capacity);
                }
            }

            return ObjectMapper.Map<Room, RoomDto>(room);
        }
    }
}
