namespace PeltaVio;

using System;

public static class OperatingSystem
{
    public enum Windows
    {
        Other = 0,
        Ten = 10,
    }

    public static Windows check()
    {
        return Environment.OSVersion.Version.Major == 10 ? Windows.Ten : Windows.Other;
    }
}
