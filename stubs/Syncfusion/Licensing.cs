// Stand-in for Syncfusion.Licensing (Syncfusion is not served by the registry): the stand-in checks
// no key, so registering one does nothing.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    public static void RegisterLicense(string licenseKey) { }
}
