// Stand-in for Volo.Abp.ObjectMapping + Volo.Abp.AutoMapper: IObjectMapper over AutoMapper profiles found in the
// assemblies of the modules named by AbpAutoMapperOptions.AddMaps.
using System;
using System.Collections.Generic;
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.Options;
using Volo.Abp.AutoMapper;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperOptions
    {
        public HashSet<Assembly> Assemblies { get; } = new();

        /// <summary>
        /// The validate flag is ignored here; in ABP, passing true makes the module's profiles
        /// checked for unmapped members at startup.
        /// </summary>
        public void AddMaps<TModule>(bool validate = false) => Assemblies.Add(typeof(TModule).Assembly);
    }
}

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }

    public class AutoMapperObjectMapper : IObjectMapper, ISingletonDependency
    {
        private readonly IMapper _mapper;

        public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options)
        {
            _mapper = new MapperConfiguration(cfg => cfg.AddMaps(options.Value.Assemblies)).CreateMapper();
        }

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);

        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) => _mapper.Map(source, destination);
    }
}
