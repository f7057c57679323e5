/*
 * Fetches an HTML directory listing from a URL and gathers the href of every link into PathList.
 * Links whose text is "Parent Directory" are skipped. The page is parsed with HtmlAgilityPack, and
 * the constructor loads the listing for the base URL once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;

namespace StepGo
{
    /// <summary>
    /// 指定したURLにあるWindowsServerのファイルリスト(WebDav)からファイルリストを作成します。
    /// PathList にはパスが格納されています。
    /// </summary>
    public class WebFileList
    {
        /// <summary>
        /// This base URL is prefixed to every path passed to Refresh.
        /// </summary>
        private StringBuilder basePath;
        private System.Xml.XmlDocument xml = new System.Xml.XmlDocument();

        #region OpenBasePath

        public WebFileList(string url)
        {
            basePath = new StringBuilder(url);
            PathList = new List<StringBuilder>();
            Refresh("");
        }

        public List<StringBuilder> PathList
        {
            get;
            private set;
        }

        #endregion OpenBasePath

        private void Refresh(string path)
        {
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            using (WebClient wc = new WebClient())
            {
                // Because of the string concatenation, path must be relative to the base URL.
                doc.LoadHtml(wc.DownloadString(basePath + path));
            }
            HtmlAgilityPack.HtmlNodeCollection aTags = doc.DocumentNode.SelectNodes("//a");
            // Each refresh replaces the whole list rather than appending to it.
            PathList.Clear();
            // A page without links lists nothing.
            if (aTags == null) return;
            foreach (HtmlAgilityPack.HtmlNode n in aTags)
            {
                if (n.InnerText.Trim() == "Parent Directory") continue;
                foreach (HtmlAgilityPack.HtmlAttribute a in n.Attributes)
                {
                    // The href value is stored exactly as written in the page, so entries are
                    // typically relative names.
                    if (a.Name == "href") { PathList.Add(new StringBuilder(a.Value)); }
                }
            }
        }
    }
}
