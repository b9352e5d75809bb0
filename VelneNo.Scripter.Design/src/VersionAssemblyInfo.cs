namespace VelneNo.Scripter
{
    internal static class VersionAssemblyInfo
    {
       public const string InformationalVersion = "2.2 (Release build 2.2)";
    }
}
