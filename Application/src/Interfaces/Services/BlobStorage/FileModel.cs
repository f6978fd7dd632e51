/*
 * Describes one stored blob version: its blob name, version name and id, status, version timestamp
 * and whether it is the current version.
 */
using System;

namespace Application.Interfaces.Services.BlobStorage
{
    public class FileModel
    {
        public bool CurrentVersion { get; set; }
        public string Status { get; set; }
        public string BlobName { get; set; }
        public string VersionName { get; set; }
        public string VersionID { get; set; }
        public DateTimeOffset VersionDate { get; set; }
    }
}
