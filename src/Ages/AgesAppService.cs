/*
 * Concrete ages service with no members of its own; every operation is inherited from the base
 * class.
 */
using Zaltavan.School.Ages;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Microsoft.AspNetCore.Authorization;
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.Caching.Distributed;
using Zaltavan.School.Permissions;

namespace Zaltavan.School.Ages
{
    public class AgesAppService : AgesAppServiceBase, IAgesAppService
    {
        /// <summary>
        /// The base constructor stores both dependencies for its methods to use.
        /// </summary>
        public AgesAppService(IAgeRepository ageRepository, AgeManager ageManager) : base(ageRepository, ageManager)
        {
        }
    }
}
