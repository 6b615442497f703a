/*
 * Stores binary payloads as pairs of files, keyed by a Guid, in a Blob folder under the
 * application's private directory. The data file is named by the Guid, and a JSON .info file
 * beside it holds MimeType, FileName and Durable. Every Set overload writes the info file first,
 * then writes or checks the data, and returns Id. Get reads the info file back into a Blob. Open
 * hands a read stream to a callback and then deletes both files unless Durable is set.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Dev;
using Ragtime.Data;

using Ragtime.DataService;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Ragtime
{
    [DataContract]
    [Service("Ragtime.Blob")]
    public class Blob
    {
        [DataMember]
        public string MimeType;

        [DataMember]
        public string FileName;

        [DataMember]
        public bool Durable = false;

        /// <summary>
        /// Id is not a data member, so it is absent from the info JSON; Get replaces the fresh Guid
        /// with the requested id.
        /// </summary>
        public Guid Id { get; private set; } = Guid.NewGuid();

        public string GetDataFileName() => GetDataFileName(Id); 

        public Guid Set(byte[] value)
        {
            WriteInfo();
            File.WriteAllBytes(this.GetDataFileName(), value);
            return Id;
        }

        public Guid Set(Stream value)
        {
            WriteInfo();
            using (var file = File.Create(this.GetDataFileName()))
            {
                value.CopyTo(file);
            }

            return Id;
        }

        public Guid Set(Action<Stream> writeAction)
        {
            WriteInfo();
            using (var file = File.Create(this.GetDataFileName()))
            {
                writeAction(file);
            }

            return Id;
        }

        public Guid Set()
        {
            WriteInfo();
            // This overload writes no data, so a data file for this Id must already exist at
            // GetDataFileName().
            OperationError.ThrowIf(!File.Exists(this.GetDataFileName()), "C1B5601F4C59", "No data file");
            return Id;
        }

        public static Blob Get(Guid id, bool throwException = true)
        {
            var fileName = GetInfoFileName(id);
            if (!File.Exists(fileName))
            {
                OperationError.ThrowIf(throwException, "CB03185D7A14", $"BLOB не найден: {id}");
                return null;
            }

            var blob = JsonConvert.DeserializeObject<Blob>(File.ReadAllText(fileName));
            blob.Id = id;
            return blob;
        }

        public T Open<T>(Func<Stream, T> action, bool throwException = true)
        {
            T result;
            // Only the non-throwing mode checks for the file; otherwise File.OpenRead throws when
            // the data file is missing.
            if (!throwException && !File.Exists(this.GetDataFileName()))
                return default(T);
            using (var file = File.OpenRead(this.GetDataFileName()))
            {
                result = action(file);
            }

            // Deletion happens only after the callback returns, so anything that still reads the
            // stream later will fail. If the callback throws, both files stay.
            if (!Durable)
                Remove(Id);

            return result;
        }

        public static void Remove(Guid id)
        {   
            // File.Delete does nothing for a missing file, so removing an already removed blob
            // does not throw.
            File.Delete(GetInfoFileName(id));
            File.Delete(GetDataFileName(id));
        }

        void WriteInfo()
        {
            // This default is set before serialization, so the stored info always carries a MIME
            // type.
            if (MimeType.IsNullOrEmpty())
                MimeType = "application/octet-stream";

            File.WriteAllText(GetInfoFileName(Id), JsonConvert.SerializeObject(this));
        }

        private static string GetDataFileName(Guid id)
        {
            string dir = Path.Combine(Application.PrivateDirectory, "Blob");
            // The folder is created on every lookup, so callers need no separate setup step.
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, id.ToString());
        }

        [Method(UseDb = false)]
        private static void Upload(Call call)
        {
            // The new blob is non-durable and gets the default MIME type, so the first Open of the
            // returned id deletes it.
            var bytes = Convert.FromBase64String(call.GetParam<string>("data")); 
            var id = new Blob().Set(bytes);
            call.SetResult(id);
        }


        private static string GetInfoFileName(Guid id) => GetDataFileName(id) + ".info";
    }
}
