/*
 * Strips diacritics by decomposing to FormD, dropping non-spacing marks and recomposing, so "ação"
 * becomes "acao". ContainsDiacritics reports whether stripping changes the text.
 */
using System.Globalization;
using System.Text;

namespace Storefront.Site.Core.Extensions;

public static class StringExtensions
{
    public static bool ContainsDiacritics(this string text) => text.ReplaceDiacritics() != text;

    public static string ReplaceDiacritics(this string text) =>
        string.Concat(text.Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)).Normalize(NormalizationForm.FormC);
}
