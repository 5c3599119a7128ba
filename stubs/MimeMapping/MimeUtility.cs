// Stand-in for the MimeMapping package (not served here): hands on to ASP.NET Core's content type provider.
using Microsoft.AspNetCore.StaticFiles;

namespace MimeMapping;

public static class MimeUtility
{
    private static readonly FileExtensionContentTypeProvider Provider = new();

    public static string GetMimeMapping(string file) => Provider.TryGetContentType(file, out var contentType) ? contentType : "application/octet-stream";
}
