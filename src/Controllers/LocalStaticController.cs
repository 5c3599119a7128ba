/*
 * Serves local static assets: JS and CSS bundles joined and minified with NUglify, plus image and
 * font files from the Assets folder. Each requested path is checked by IsWithinFolder before the
 * repository is asked for it. Image and font paths outside their folder get a 400, while bundle
 * entries outside it are dropped without notice. Images and fonts return the repository's content
 * and content type, or a 404 when the read fails.
 */
using Microsoft.AspNetCore.Http.Timeouts;
using Microsoft.AspNetCore.Mvc;
using NUglify;
using Storefront.Site.Core.Controllers;
using Storefront.Site.Core.Interfaces.Repositories;
using Storefront.Site.Core.Interfaces.Services;
using Storefront.Site.Local.Repositories;
using System.Text;

namespace Storefront.Site.Local.Controllers;


[Route("[controller]")]
[ApiController]
public class LocalStaticController(IPageService pageService, LocalFilesRepository localFilesRepository) : BaseController(pageService)
{
    private readonly LocalFilesRepository _localFilesRepository = localFilesRepository;

    #region HttpVerbs
    [HttpGet("bundle")]
    public async Task<IActionResult> GetBundle([FromQuery] string type, [FromQuery] string paths)
    {
        return await HandleBundle(type, paths);
    }

    [HttpGet("img/{**imgPath}")]
    public async Task<IActionResult> GetImageAsset([FromRoute] string imgPath)
    {
        return await HandleImage(imgPath);
    }

    [HttpGet("fonts/{**fontPath}")]
    public async Task<IActionResult> GetFontAsset([FromRoute] string fontPath)
    {
        return await HandleFont(fontPath);
    }
    #endregion

    #region Private Methods
    private async Task<IActionResult> HandleBundle(string type, string paths)
    {
        type = type.ToLowerInvariant();

        if (type != "js" && type != "css")
        {
            return BadRequest("File type not accepted, only js or css.");
        }

        if (string.IsNullOrWhiteSpace(paths))
        {
            return BadRequest("No file paths provided.");
        }

        // Each comma-separated entry gets the type extension appended unless it already ends with
        // it, compared case-insensitively; for type js, "site,menu.JS" yields site.js and menu.JS.
        var filePaths = paths.Split(',').Select(x => x.EndsWith("." + type, StringComparison.InvariantCultureIgnoreCase) ? x : x + "." + type);

        // The upper-cased type is the folder name, so js files are read from JS and css files from
        // CSS; all reads run concurrently, and Task.WhenAll keeps the results in request order.
        var folder = type.ToUpperInvariant();
        var tasks = filePaths
            .Where(x => IsWithinFolder(folder, x))
            .Select(x => _localFilesRepository.GetAsset(Path.Combine(folder, x)));

        var results = await Task.WhenAll(tasks);

        var sb = new StringBuilder();

        foreach (var result in results)
        {
            // Failed reads are skipped, so the bundle holds only the files that loaded, each
            // minified on its own and followed by a line break; when none load, the body is empty.
            if (result.IsSuccess)
            {
                if (type == "js")
                {
                    sb.Append(Uglify.Js(result.Content));
                }
                else
                {
                    sb.Append(Uglify.Css(result.Content));
                }

                sb.AppendLine();
            }
        }


        return Content(
            sb.ToString(),
            type == "js" ? "application/javascript" : "text/css",
            Encoding.UTF8);
    }

    private async Task<IActionResult> HandleImage(string imgPath)
    {
        if (string.IsNullOrWhiteSpace(imgPath))
        {
            return BadRequest();
        }

        // The path is lower-cased before both the check and the read, so mixed-case URLs map to
        // lower-case file names.
        imgPath = imgPath.ToLowerInvariant();
        if (!IsWithinFolder(Path.Combine("Assets", "Img"), imgPath))
        {
            return BadRequest();
        }

        var result = await _localFilesRepository.GetFile(Path.Combine("Assets", "Img", imgPath));
        if (result.IsSuccess)
        {
            return File(result.Content.Item1, result.Content.Item2);
        }
        else
        {
            return NotFound();
        }
    }

    private async Task<IActionResult> HandleFont(string fontPath)
    {
        if (string.IsNullOrWhiteSpace(fontPath))
        {
            return BadRequest();
        }

        fontPath = fontPath.ToLowerInvariant();
        if (!IsWithinFolder(Path.Combine("Assets", "Fonts"), fontPath))
        {
            return BadRequest();
        }

        var result = await _localFilesRepository.GetFile(Path.Combine("Assets", "Fonts", fontPath));
        if (result.IsSuccess)
        {
            return File(result.Content.Item1, result.Content.Item2);
        }
        else
        {
            return NotFound();
        }
    }

    /// <summary>
    /// Returns false for empty or rooted paths; otherwise it resolves the folder, and the folder
    /// plus the path, to absolute form against the current directory and requires the second to
    /// start with the first. The trailing separator keeps a sibling such as Assets/Img2 from
    /// passing as Assets/Img, and ../ segments that climb out resolve outside the folder and fail.
    /// </summary>
    private static bool IsWithinFolder(string folder, string relativePath)
    {
        if (string.IsNullOrWhiteSpace(relativePath) || Path.IsPathRooted(relativePath))
        {
            return false;
        }

        var basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder)) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    #endregion
}
