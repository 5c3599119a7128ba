/*
 * Exposes three POST endpoints that pass a JSON body's file name or names, query name and
 * variables to the page service. The plain endpoint returns the rendered result as HTML, while the
 * detailed and multi endpoints wrap their results through CustomResponse.
 */
using Microsoft.AspNetCore.Mvc;
using Storefront.Site.Core.Controllers;
using Storefront.Site.Core.DTOs.Uris;
using Storefront.Site.Core.Entities.Snippet;
using Storefront.Site.Core.Interfaces.Services;
using Storefront.Shared.Models;

namespace Storefront.Site.Local.Controllers
{
    [Route("[controller]")]
    public class SnippetController : BaseController
    {
        public SnippetController(IPageService pageService) : base(pageService)
        {
        }

        [HttpPost]
        public async Task<IActionResult> Index([FromBody] SnippetInput input)
        {
            // Variables is passed with the null-forgiving operator, so nothing here stops a
            // missing value from reaching the page service.
            var result = await _pageService.BuildGenericSnippetAsync(input.FileName, input.QueryName, input.Variables!);
            return Html(result);
        }

        [HttpPost("detailed")]
        public async Task<IActionResult> DetailedSnippet([FromBody] SnippetInput input)
        {
            var result = await _pageService.BuildDetailedSnippetAsync(input.FileName, input.QueryName, input.Variables!);
            return CustomResponse(result);
        }

        [HttpPost("multi")]
        public async Task<IActionResult> MultiSnippet([FromBody] MultiSnippetInput input)
        {
            // Takes a collection of file names against one shared query name and variable set.
            var result = await _pageService.BuildGenericMultiSnippetAsync(input.FileNames, input.QueryName, input.Variables!);
            return CustomResponse(result);
        }
    }
}
