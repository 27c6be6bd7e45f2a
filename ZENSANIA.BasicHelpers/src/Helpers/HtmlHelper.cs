/*
 * Reduces HTML to plain text with regular expressions. Script and style blocks are removed whole
 * so their code is not kept as text, every remaining tag becomes a space, and entities are decoded
 * only afterwards, so an encoded &lt;b&gt; survives as literal text.
 */
using System.Text.RegularExpressions;

namespace ZENSANIA.BasicHelpers.Helpers;

public static class HtmlHelper
{
    public static string ExtractPlainText(string html)
    {
        if (string.IsNullOrWhiteSpace(html))
            return string.Empty;

        // Entferne Script- und Style-Blöcke
        html = Regex.Replace(html, @"<script[^>]*>.*?</script>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        html = Regex.Replace(html, @"<style[^>]*>.*?</style>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // Entferne alle HTML-Tags
        html = Regex.Replace(html, @"<[^>]+>", " ");

        // HTML-Entities dekodieren (z. B. &amp;, &nbsp;, etc.)
        html = System.Net.WebUtility.HtmlDecode(html);

        return html.Trim();
    }
}
