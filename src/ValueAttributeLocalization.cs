/*
 * Parses a localization line into code, ID path, name, localized name and help; MakeSaveLine
 * writes back only the first three fields, followed by two empty ones.
 */
using System;

namespace StepGo
{
    public class ValueAttributeLocalization
    {
        public ValueAttributeLocalization()
        {
        }

        public ValueAttributeLocalization(string line)
        {
            try
            {
                var ss = line.Split('\t');
                // Commas are used only when no tab is present, e.g. "a,b,c,d,e" splits into five
                // fields.
                if (ss.Length == 1)
                {
                    ss = line.Split(',');
                }

                Code = CleanBlock(ss[0]);
                IDPath = CleanBlock(ss[1]);
                Name = CleanBlock(ss[2]);
                LocalizaName = CleanBlock(ss[3]);
                // A literal backslash-r in the help becomes Environment.NewLine; a null line or
                // fewer than five fields ends parsing in the empty catch, so the properties not
                // yet reached stay null.
                string h = ss[4];
                h = h.Replace("\\r", Environment.NewLine);
                LocalizaHelp = CleanBlock(h);
            }
            catch
            {
            }
        }

        public string CleanBlock(string a)
        {
            // Removes only one leading apostrophe, e.g. "'12" becomes "12"; null and empty strings
            // return unchanged.
            if (string.IsNullOrEmpty(a))
            {
                return a;
            }
            else
            {
                if (a.Substring(0, 1) == "'")
                {
                    return a.Substring(1);
                }
                return a;
            }
        }

        public static string MakeSaveLine(ValueAttributeLocalization v)
        {
            return string.Format("{0}\t{1}\t{2}\t\t", v.Code, v.IDPath, v.Name);
        }

        public string Code { get; set; }
        public string IDPath { get; set; }

        public string Name { get; set; }
        public string LocalizaName { get; set; }
        public string LocalizaHelp { get; set; }

        public override string ToString()
        {
            return Code + "," + IDPath + "," + Name + "," + LocalizaName;
        }
    }
}
