/*
 * Walks the HTML once with one tokenizing pattern, keeping counters of the open bold, italic and
 * underline tags. Each text run becomes a span styled by whichever counters are above zero. A
 * value that is not a string gives null, and an empty string gives an empty FormattedString.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace CALVIRIX.Helpers
{
    /// <summary>
    /// Turns an HTML text into the spans of a label: bold (b, strong), italic (i, em) and underlined
    /// (u) runs, a line break for br and before a paragraph, div or list item, a bullet before a
    /// list item. Other tags are dropped, entities decoded and white space collapsed as a browser
    /// does.
    /// </summary>
    public class HtmlLabelConverter : IValueConverter
    {
        /// <summary>
        /// The pattern has three alternatives, tried in order. The first is a named tag, where
        /// group 1 is the slash of a closing tag and group 2 is the name. The second is any other
        /// tag, such as &lt;!DOCTYPE&gt; or a comment. The third is a run of text up to the next
        /// &lt;. Group 2 is empty for the last two.
        /// </summary>
        private static readonly Regex Token = new Regex(@"<(/?)([a-zA-Z0-9]+)[^>]*>|<[^>]*>|[^<]+");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string html))
                return null;
            var formatted = new FormattedString();
            // These are counters rather than flags, so in <b><strong>x</strong>y</b> the text y
            // stays bold: bold goes 1, 2, then 1, and stays above zero.
            int bold = 0, italic = 0, underline = 0;
            foreach (Match token in Token.Matches(html))
            {
                var tag = token.Groups[2].Value.ToLowerInvariant();
                var step = token.Groups[1].Value == "/" ? -1 : 1;
                switch (tag)
                {
                    case "":
                        // An unnamed tag also has an empty name, so it is told apart from text by
                        // its leading < and dropped.
                        if (token.Value.StartsWith("<"))
                            break;
                        // White space is collapsed before entities are decoded, so an encoded
                        // &nbsp; survives as a non-breaking space. A leading or trailing space is
                        // kept, as it is for inline text.
                        var text = WebUtility.HtmlDecode(Regex.Replace(token.Value, @"\s+", " "));
                        formatted.Spans.Add(new Span
                        {
                            Text = text,
                            FontAttributes = (bold > 0 ? FontAttributes.Bold : 0) | (italic > 0 ? FontAttributes.Italic : 0),
                            TextDecorations = underline > 0 ? TextDecorations.Underline : TextDecorations.None
                        });
                        break;
                    case "b":
                    case "strong":
                        // Math.Max stops a stray closing tag from pushing the counter below zero;
                        // otherwise "</b><b>x" would leave x unbolded.
                        bold = Math.Max(0, bold + step);
                        break;
                    case "i":
                    case "em":
                        italic = Math.Max(0, italic + step);
                        break;
                    case "u":
                        underline = Math.Max(0, underline + step);
                        break;
                    case "br":
                        formatted.Spans.Add(new Span { Text = Environment.NewLine });
                        break;
                    case "p":
                    case "div":
                    case "li":
                        // An opening p, div or li starts a new line only when something already
                        // comes before it, so the text never begins with an empty line. Closing
                        // tags add nothing.
                        if (step > 0 && formatted.Spans.Count > 0)
                            formatted.Spans.Add(new Span { Text = Environment.NewLine });
                        if (step > 0 && tag == "li")
                            formatted.Spans.Add(new Span { Text = "• " });
                        break;
                }
            }
            return formatted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
