namespace Jalmetec;

using System.Net;

public static class WebClientUtils
{
    public static WebClient Create()
    {
        return new WebClient();
    }
}
