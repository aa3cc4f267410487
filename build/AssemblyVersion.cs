// Linked into each of the six parts: the assembly version is the part's own AppVersion.VERSION,
// which ConfigService's version gate compares with SYS_VersionLog.
[assembly: System.Reflection.AssemblyVersion(AppVersion.VERSION)]
[assembly: System.Reflection.AssemblyFileVersion(AppVersion.VERSION)]
