// StudentsAppServiceBase calls SetConcurrencyStampIfNotNull (Volo.Abp.Data) without importing its namespace.
global using Volo.Abp.Data;
