// Stand-in for Volo.Abp.Localization: texts of a resource type come from the JSON file embedded beside it
// (resource "SchoolResource" -> embedded "*.School.en.json", {"texts": {...}}); a missing key returns the key.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.Localization;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Localization
{
    public class AbpLocalizationOptions
    {
        public Type DefaultResourceType { get; set; }
    }

    public interface ILocalizableString
    {
        LocalizedString Localize(IStringLocalizerFactory stringLocalizerFactory);
    }

    public class LocalizableString : ILocalizableString
    {
        public Type ResourceType { get; }
        public string Name { get; }

        public LocalizableString(Type resourceType, string name)
        {
            ResourceType = resourceType;
            Name = name;
        }

        public LocalizedString Localize(IStringLocalizerFactory stringLocalizerFactory) => stringLocalizerFactory.Create(ResourceType)[Name];

        public static LocalizableString Create<TResource>(string name) => new(typeof(TResource), name);
    }

    public class JsonStringLocalizerFactory : IStringLocalizerFactory, ISingletonDependency
    {
        private readonly ConcurrentDictionary<Type, JsonStringLocalizer> _localizers = new();

        public IStringLocalizer Create(Type resourceSource) => _localizers.GetOrAdd(resourceSource, type =>
        {
            // Only the English file is read, whatever the current UI culture; ABP picks texts by
            // CultureInfo.CurrentUICulture and falls back through parent cultures and base
            // resources.
            var fileName = "." + type.Name.Replace("Resource", "") + ".en.json";
            var resourceName = type.Assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(fileName));
            using var stream = resourceName == null ? null : type.Assembly.GetManifestResourceStream(resourceName);
            var texts = stream == null ? new Dictionary<string, string>() : JsonDocument.Parse(stream).RootElement.GetProperty("texts")
                .EnumerateObject().ToDictionary(x => x.Name, x => x.Value.GetString());
            return new JsonStringLocalizer(texts);
        });

        public IStringLocalizer Create(string baseName, string location) => throw new NotSupportedException();
    }

    public class JsonStringLocalizer : IStringLocalizer
    {
        private readonly Dictionary<string, string> _texts;

        public JsonStringLocalizer(Dictionary<string, string> texts)
        {
            _texts = texts;
        }

        public LocalizedString this[string name] => _texts.TryGetValue(name, out var value)
            ? new LocalizedString(name, value)
            : new LocalizedString(name, name, true);

        public LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                var text = this[name];
                return new LocalizedString(name, string.Format(text.Value, arguments), text.ResourceNotFound);
            }
        }

        /// <summary>
        /// includeParentCultures is ignored, and only this resource's own texts are listed.
        /// </summary>
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => _texts.Select(x => new LocalizedString(x.Key, x.Value));
    }
}
