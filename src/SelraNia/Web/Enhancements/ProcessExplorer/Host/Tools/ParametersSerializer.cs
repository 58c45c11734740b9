/*
 * Turns an array of process items into XML with a shared XmlSerializer and strips its namespace
 * declarations. It returns the UTF-8 bytes of that XML as Base64, which ProcessExplorer puts under
 * the Data key.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SelraNia.Common.Types;

namespace SelraNia.Web.Enhancements.ProcessExplorer.Host.Tools
{
    /// <summary>
    /// Serializes process items.
    /// </summary>
    public class ParametersSerializer
    {
        /// <summary>
        /// Both fields are built once in the static constructor and shared by every call.
        /// </summary>
        private static readonly System.Xml.Serialization.XmlSerializer serializer;
        private static readonly Regex regex;

        static ParametersSerializer()
        {
            // Matches each space-led xmlns attribute, prefixed or default, such as '
            // xmlns:xsi="..."', so the emitted XML carries no namespace declarations.
            regex = new Regex(" xmlns[^=]*=\"[^\"]+\"", RegexOptions.Compiled);
            serializer = new System.Xml.Serialization.XmlSerializer(typeof(ProcessItem[]));
        }

        public static string Serialize(ProcessItem[] items)
        {
            string xmlData;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                serializer.Serialize(memoryStream, items);

                // Rewinding is needed because serialization leaves the position at the end of the
                // stream.
                memoryStream.Position = 0;
                using (StreamReader reader = new StreamReader(memoryStream))
                {
                    // read xml
                    xmlData = reader.ReadToEnd();
                    // remove xmlns declaration
                    xmlData = regex.Replace(xmlData, string.Empty);

                    reader.Close();
                }
                memoryStream.Close();
            }

            // Base64 output contains no commas, so it does not break the comma-separated parameter
            // list.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(xmlData));
        }
    }
}
