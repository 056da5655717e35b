/*
 * SQLite row that stores an object of type T as JSON text in Blob, keyed by a Guid and tagged with
 * an app version.
 */
using Newtonsoft.Json;
using NewbornTraining.Common.Models.StorageAndSync;
using SQLite;
using System;

namespace NeoNatalie.Live.Storage.Local
{
    public class BlobDbo<T> : StorageStatus
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public string AppVersion { get; set; }

        public string Blob { get; set; }

        [Ignore]
        public T Instance
        {
            // Each read deserializes a new object, so changes to a returned instance are not kept
            // until it is assigned back.
            get => JsonConvert.DeserializeObject<T>(Blob);
            set => Blob = JsonConvert.SerializeObject(value);
        }
    }
}
