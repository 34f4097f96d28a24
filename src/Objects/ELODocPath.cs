using System;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODocPath
    {
        public ELODocPath() { }
        public ELODocPath(string name, string fromUri)
        {
            var uri = new Uri(fromUri);

            var scheme = uri.Scheme;
            if (scheme == Uri.UriSchemeFile)
            {
                Path = uri.LocalPath.Replace('/', '\\');
            }
            else if (scheme == "smb")
            {
                Path = @"\\" + uri.Host + Uri.UnescapeDataString(uri.AbsolutePath).Replace('/', '\\');
            }
            else if (scheme == "sftp")
            {
                Path = @"sftp://" + uri.Host + uri.AbsolutePath;
            }
            else
            {
                throw new Exception("Unsupported path scheme " + scheme);
            }
            if (!string.IsNullOrEmpty(uri.UserInfo))
            {
                var creds = uri.UserInfo.Split(new[] { ':' }, 2);
                UserName = Uri.UnescapeDataString(creds[0]);
                if (creds.Length > 1)
                {
                    Password = Uri.UnescapeDataString(creds[1]);
                }
            }
            Name = name;
        }
        /// <summary>
        /// The ID of the path object.
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// The name of the path, for later reference
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The directory for preview files. A relative value is resolved by GetFullPath.
        /// </summary>
        public string PreviewPath { get; set; } = "preview";
        /// <summary>
        /// The directory for full text files. A relative value is resolved by GetFullPath.
        /// </summary>
        public string FullTextPath { get; set; } = "fullText";
        public int ScatterInfo { get; set; } = 3;

        /// <summary>
        /// The password used to connect to the Path, if it requires credentials.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// The user name used to connect to the Path, if it requires credentials.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// The path to a directory
        /// </summary>
        public string Path { get; set; }


        /// <summary>
        /// Returns an absolute path unchanged; a relative path is prefixed with the parent directory of the Path member value.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetFullPath(string path)
        {
            var startsWithHost = path.StartsWith(@"\\");
            var startsWithUnixPath = path.StartsWith(@"/");
            var containsDriveLetter = path.Contains(@":\");
            var containsProtocol = path.Contains("://");
            var isNotRelative = startsWithHost || startsWithUnixPath || containsDriveLetter || containsProtocol;
            if (!isNotRelative)
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    string separator;
                    string fixedPath;
                    fixedPath = Path.TrimEnd('/').TrimEnd('\\');
                    var slashIndex = fixedPath.LastIndexOf("/");
                    var backslashIndex = fixedPath.LastIndexOf("\\");
                    if (slashIndex != -1)
                    {
                        separator = "/";
                        fixedPath = fixedPath.Substring(0, slashIndex + 1);
                    }
                    else if (backslashIndex != -1)
                    {
                        separator = "\\";
                        fixedPath = fixedPath.Substring(0, backslashIndex + 1);
                    }
                    path = fixedPath + path;
                }
            }
            return path;
        }
        /// <summary>
        /// Returns the full preview path.
        /// </summary>
        /// <returns></returns>
        public string GetFullPreviewPath()
        {
            return GetFullPath(PreviewPath);
        }
        /// <summary>
        /// Returns the full fulltext path.
        /// </summary>
        /// <returns></returns>
        public string GetFullFullTextPath()
        {
            return GetFullPath(FullTextPath);
        }
    }
}
