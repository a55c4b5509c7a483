/*
 * Creates and updates Age rows through IAgeRepository. Creation assigns a generated id; an update
 * loads the row, overwrites both fields and applies an optional concurrency stamp before saving.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Ages
{
    public class AgeManager : DomainService
    {
        protected IAgeRepository _ageRepository;

        public AgeManager(IAgeRepository ageRepository)
        {
            _ageRepository = ageRepository;
        }

        public virtual async Task<Age> CreateAsync(string name, int value)
        {
            // GuidGenerator is inherited from DomainService, so the id exists before the insert.
            var age = new Age(GuidGenerator.Create(), name, value);

            return await _ageRepository.InsertAsync(age);
        }

        public virtual async Task<Age> UpdateAsync(Guid id, string name, int value, string concurrencyStamp = null)
        {
            var age = await _ageRepository.GetAsync(id);

            age.Name = name;
            age.Value = value;

            // A null stamp skips the check. A stale non-null stamp makes the save fail as a
            // concurrency conflict, so it must be set before UpdateAsync runs.
            age.SetConcurrencyStampIfNotNull(concurrencyStamp);
            return await _ageRepository.UpdateAsync(age);
        }
    }
}
