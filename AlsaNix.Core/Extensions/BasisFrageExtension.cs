/*
 * Extension methods that turn a questionnaire Question's text fields into display strings and
 * interpret its short Content code. GetContentType classifies Content in one of two ways: by
 * looking for commas, dashes and the "+text" marker, or by matching a fixed keyword. AnswerValues
 * and InhaltRadioAnswerCount use that classification to either expand a numeric range or split a
 * comma list, so all three must agree on how Content is parsed. The text helpers join Text2 and
 * Text3, or the area, number and headline, skipping blank parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaNix.Core.Models.Database.User.Questionnaire;

namespace AlsaNix.Core.Extensions
{
    public static class BasisFrageExtension
    {
        public static string CompleteTitle(this Question question)
        {
            // Two tabs separate the area-and-number part from the headline. Example: Area "B", Nr
            // 3 and Headline "Pain" give "B\t3\t\tPain". With Area and Nr both null, the first
            // item is a lone tab, which counts as whitespace and is dropped, leaving "Pain". With
            // only Area null, Trim removes the leading tab of "\t3", giving "3\t\tPain".
            string Delimiter = "\t\t";
            var items = new List<string> {question.Area + "\t" + question.Nr, question.Headline};
            return string.Join(Delimiter, items.Where(item => !string.IsNullOrWhiteSpace(item))).Trim();
        }

        public static string CompleteAnswerDescription(this Question question)
        {
            // Blank or null texts are skipped, so no stray space appears when only one of Text2
            // and Text3 is set.
            string Delimiter = " ";
            var items = new List<string> {question.Text2, question.Text3};
            return string.Join(Delimiter, items.Where(item => !string.IsNullOrWhiteSpace(item))).Trim();
        }

        public static string[] Text2Text3AsRadioQuestionItems(this Question question)
        {
            // Joining with CRLF and then splitting on it makes every line of Text2 and Text3 its
            // own item: Text2 "yes\r\nno" and Text3 "maybe" give three items. Empty lines are
            // dropped by RemoveEmptyEntries, and Trim only removes whitespace around the whole
            // joined text.
            string Delimiter = "\r\n";
            var items = new List<string> {question.Text2, question.Text3};
            var strings = string.Join(Delimiter, items.Where(item => !string.IsNullOrWhiteSpace(item))).Trim();
            return strings.Split(new string[] {Delimiter}, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string[] AnswerValues(this Question question)
        {
            string Delimiter = ",";
            // Removing ",+text" first lets text-carrying codes share the parsing of their plain
            // form, so "1-3,+text" becomes "1-3". The classification below still reads the
            // unmodified Content.
            string content = question.Content.Replace(",+text", "");

            if (GetContentType(question) == AlsaNix.Core.Models.Database.User.Questionnaire.ContentType.Range ||
                GetContentType(question) == AlsaNix.Core.Models.Database.User.Questionnaire.ContentType.RangeAndText)
            {
                // A range is written "from-to" and expands inclusively: "0-4" yields "0" through
                // "4". Non-numeric bounds make int.Parse throw a FormatException, a single bound
                // such as "5-" makes split[1] throw, and from greater than to yields an empty
                // array.
                var split = content.Split(new[] {'-'}, StringSplitOptions.RemoveEmptyEntries);
                int from = int.Parse(split[0]);
                int to = int.Parse(split[1]);

                var range = new List<string>();
                for (int i = from; i <= to; i++)
                {
                    range.Add(i.ToString());
                }

                return range.ToArray();
            }

            // Any other code is treated as a comma list with empty entries dropped, so "a,,b"
            // gives two values.
            return content.Split(Delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The range count includes both bounds, so "0-4" gives 5, as AnswerValues yields 5 items.
        /// </summary>
        public static int InhaltRadioAnswerCount(this Question question)
        {
            // Parses Content exactly as AnswerValues does but only counts, so a change to either
            // parsing rule has to be made in both methods.
            string Delimiter = ",";
            string content = question.Content.Replace(",+text", "");

            if (GetContentType(question) == Models.Database.User.Questionnaire.ContentType.Range ||
                GetContentType(question) == Models.Database.User.Questionnaire.ContentType.RangeAndText)
            {
                var split = content.Split(new[] {'-'}, StringSplitOptions.RemoveEmptyEntries).ToList();
                int from = int.Parse(split[0]);
                int to = int.Parse(split[1]);

                return to - from + 1;
            }

            return content.Split(Delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length;
        }

        public static int Text2Text3RadioAnswerCount(this Question question)
        {
            // Counts the lines produced by Text2Text3AsRadioQuestionItems, so empty lines in the
            // texts are not counted.
            return question.Text2Text3AsRadioQuestionItems().Length;
        }

        public static ContentType GetContentType(this Question question)
        {
            // The order of checks matters: "#,+text" contains a comma and "+text" but no dash, so
            // without this exact match first it would be classified as RasterAndText. Equals on
            // the literal returns false for null Content, which lets the null check follow.
            if ("#,+text".Equals(question.Content))
            {
                return ContentType.IntAndText;
            }
            else if (question.Content == null || string.IsNullOrEmpty(question.Content))
            {
                return ContentType.Empty;
            }
            else if (question.Content.Contains(",") &&
                     question.Content.Contains("+text") &&
                     !question.Content.Contains("-"))
            {
                // Reached for comma lists that contain "+text" and no dash, such as "a,b,+text".
                return ContentType.RasterAndText;
            }
            else if (question.Content.Contains(",") &&
                     !question.Content.Contains("+text") &&
                     !question.Content.Contains("-"))
            {
                // A plain comma list is checked against Raster, the expected number of options:
                // "a,b,c" with Raster 3 gives Raster, and with Raster 4 gives
                // RasterInhaltMismatch. A null Raster leaves this branch without a result, so the
                // method ends with Unknown.
                if (question.Raster != null)
                {
                    var split = question.Content.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                    int neededResult = (int)question.Raster;
                    if (split.Length == neededResult)
                    {
                        return ContentType.Raster;
                    }

                    return ContentType.RasterInhaltMismatch;
                }
            }
            else if (question.Content.Contains("-") &&
                     question.Content.Contains("+text"))
            {
                // Any dash marks a range, with or without a comma, and "+text" anywhere decides
                // between RangeAndText and Range.
                return ContentType.RangeAndText;
            }
            else if (question.Content.Contains("-") &&
                     !question.Content.Contains("+text"))
            {
                return ContentType.Range;
            }
            else
            {
                // Remaining codes are matched as keywords after lowercasing and trimming, so "Date
                // " matches "date". Whitespace-only Content passes the Empty check and ends here
                // as Unknown.
                switch (question.Content.ToLower().Trim())
                {
                    case "date":
                        return ContentType.Date;
                    case "text":
                        return ContentType.Text;
                    case "date+text":
                        return ContentType.DateAndText;
                    case "#":
                        return ContentType.SingleDigitInteger;
                    case "longtext":
                        return ContentType.Longtext;
                    case "datetime":
                        return ContentType.Datetime;
                    case "cm":
                        return ContentType.Cm;
                    case "kg":
                        return ContentType.Kg;
                    case "##.##":
                        return ContentType.Float;
                    default:
                        return ContentType.Unknown;
                }
            }

            return ContentType.Unknown;
        }
    }
}
