/*
 * Declares an ABP module with no overrides, so it adds no configuration of its own.
 */
using Volo.Abp.Modularity;

namespace Zaltavan.School;

public class SchoolApplicationContractsModule : AbpModule
{
}
