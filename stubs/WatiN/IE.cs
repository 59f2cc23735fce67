/*
 * Stand-in for WatiN (WatiN.Core), which drives Internet Explorer; Internet Explorer can't run
 * here. IE loads each page itself (file: addresses and http) and answers Url, Title and
 * ContainsText from what it loaded; an error page that a server sends is loaded as such. A failed
 * name lookup leaves Url at Internet Explorer's DNS error address. A LogonDialogHandler added to
 * the DialogWatcher makes later requests carry its credentials.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using WatiN.Core.DialogHandlers;

namespace WatiN.Core
{
    public class IE
    {
        private string html = string.Empty;

        public IE()
        {
            this.DialogWatcher = new DialogWatcher();
            this.Url = "about:blank";
        }

        public DialogWatcher DialogWatcher { get; private set; }

        public string Url { get; private set; }

        public string Title
        {
            get
            {
                var title = Regex.Match(this.html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return WebUtility.HtmlDecode(title.Groups[1].Value.Trim());
            }
        }

        /// <summary>
        /// Tells whether the page's text holds the text: block tags part words, other tags are
        /// removed, and white space is collapsed.
        /// </summary>
        public bool ContainsText(string text)
        {
            var pageText = Regex.Replace(this.html, @"</?(p|div|br|li|h\d|td|th|tr|table|title|head|body)\b[^>]*>", " ", RegexOptions.IgnoreCase);
            pageText = WebUtility.HtmlDecode(Regex.Replace(pageText, "<[^>]*>", string.Empty));
            return Regex.Replace(pageText, @"\s+", " ").Contains(text);
        }

        public void GoTo(Uri url)
        {
            var request = WebRequest.Create(url);
            request.Credentials = this.DialogWatcher.Credentials;
            request.Proxy = null;
            try
            {
                this.Load(request.GetResponse());
            }
            catch (WebException e) when (e.Response != null)
            {
                this.Load(e.Response);
            }
            catch (WebException e) when (e.Status == WebExceptionStatus.NameResolutionFailure)
            {
                this.Url = "res://ieframe.dll/dnserror.htm#" + url;
                this.html = string.Empty;
            }
        }

        public void Close()
        {
            this.Url = "about:blank";
            this.html = string.Empty;
        }

        private void Load(WebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                this.Url = response.ResponseUri.ToString();
                this.html = reader.ReadToEnd();
            }
        }
    }

    public class DialogWatcher
    {
        internal ICredentials Credentials { get; private set; }

        public void Add(LogonDialogHandler handler)
        {
            this.Credentials = new NetworkCredential(handler.UserName, handler.Password);
        }
    }
}

namespace WatiN.Core.DialogHandlers
{
    public class LogonDialogHandler
    {
        public LogonDialogHandler(string userName, string password)
        {
            this.UserName = userName;
            this.Password = password;
        }

        internal string UserName { get; private set; }

        internal string Password { get; private set; }
    }
}
