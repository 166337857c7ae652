/*
 * Expands brace tags in a log path template. Parse finds each braced span, and FileLoggerTag
 * splits its text into a lowercased name, an optional lowercased key and a value that keeps its
 * case. EvaluateTag then replaces the span with the current directory, a date or the bare tag
 * text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ralvelor.ServiceKit.FileLogger.Tools
{
    /// <summary>
    /// Parser for path string
    /// Example "/logs/{date:format=yyyy-MM-dd}/errors.log"
    /// </summary>
    public static class FileLoggerParser
    {
        public static string Parse(string str)
        {
            // The lazy match stops at the first closing brace, so "{basedir}/{date}.log" yields
            // two tags rather than one spanning both.
            return Regex.Replace(str, @"\{(.*?)\}", m => {
                string code = m.Groups[1].Value;
                return EvaluateTag(code);
            });
        }
        private static string EvaluateTag(string code)
        {
            FileLoggerTag tag = new FileLoggerTag(code);
            switch(tag.name)
            {
                case "basedir":
                    return Directory.GetCurrentDirectory();
                // For {date:format=yyyy-MM-dd}, the value is used as a format for the current
                // time; {date} or any other key gives today's date as yyyy-MM-dd.
                case "date":
                    if (tag.attrKey == "format")
                        return DateTime.Now.ToString(tag.attrValue);
                    else
                        return DateTime.Today.ToString("yyyy-MM-dd");
            }
            // An unknown tag such as {foo} is replaced by foo, without its braces.
            return code;
        }
    }

    public class FileLoggerTag
    {
        public string name;
        public string attrKey;
        public string attrValue;

        public FileLoggerTag()
        {
        }

        public FileLoggerTag(string code)
        {
            var parts = code.Split(':');
            name = parts[0].ToLower();
            if(parts.Count()>1)
            {
                // Text after a second colon is ignored, since only parts[1] is read as key=value.
                // The value keeps its case because format letters such as MM and mm differ.
                attrKey = parts[1].Split('=')[0].ToLower();
                if(parts[1].Split('=').Count() > 1)
                    attrValue = parts[1].Split('=')[1];
            }
        }
    }
}
