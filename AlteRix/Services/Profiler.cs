/*
 * Declares a download progress callback plus content-type and HTTP-verb enums. The callback's
 * total size and percentage are nullable, while the downloaded byte count is not; Json aliases
 * JSON (0).
 */
namespace AlteRix.Services {
    public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);
    public enum eContentType { JSON, 
                               XML, 
                               TEXT, 
                               FORMDATA,
                               Json = JSON }
    public enum eHttpMethod { GET, 
                              POST, 
                              PUT, 
                              DELETE }
}
