// The device's data folder of the stand-ins that keep files (Xamarin.Essentials, MonkeyCache.SQLite,
// Microsoft.AppCenter, each linking this file): the environment variable ELVAREN_DATA, else ~/.elvaren.
using System;
using System.IO;

internal static class DataFolder
{
    /// <summary>Reads ELVAREN_DATA at the time of the call.</summary>
    public static string FromEnvironment()
    {
        var fromEnvironment = Environment.GetEnvironmentVariable("ELVAREN_DATA");
        return string.IsNullOrEmpty(fromEnvironment)
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".elvaren")
            : fromEnvironment;
    }
}
