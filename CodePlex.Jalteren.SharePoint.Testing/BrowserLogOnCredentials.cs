namespace CodePlex.Jalteren.SharePoint.Testing
{
    /// <summary>
    /// The credentials with which the browser answers a page that asks for a logon.
    /// </summary>
    public class BrowserLogOnCredentials
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
