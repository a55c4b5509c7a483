// Stand-in for the SenseLink cloud's data: the company, users and groups it holds, kept in memory and seeded
// from configuration (appsettings.json or command-line arguments).
using System.Collections.Generic;

namespace SenseLink.Stub;

public class SenseLinkStore
{
    public string AppKey { get; set; }
    public string AppSecret { get; set; }
    public SenseLinkCompany Company { get; set; } = new();
    public List<SenseLinkUser> Users { get; set; } = new();
    public List<SenseLinkGroup> Groups { get; set; } = new();
}

public class SenseLinkCompany
{
    public long Id { get; set; }
    public string Name { get; set; }
}

public class SenseLinkUser
{
    public long Id { get; set; }
    public string Name { get; set; }
    public int Type { get; set; }
    public string JobNumber { get; set; }
    public string IcNumber { get; set; }
    public List<long> GroupIds { get; set; } = new();
}

public class SenseLinkGroup
{
    public long Id { get; set; }
    public string Name { get; set; }
    public int Type { get; set; }
    public List<long> DeviceIds { get; set; } = new();
}
