/*
 * Moves files between an inbound and an outbound directory, running directory access through
 * Impersonation when a user name is set. Get copies the first inbound file into a private temp
 * folder as an InFile. The caller processes that copy, calls Dequeue to delete the original, and
 * disposes to remove the temp folder. BeginPut returns an OutFile whose temp folder the caller
 * fills, and Enqueue copies each named file into OutDirectory. If Dequeue is not called, the
 * original stays in place and a later Get may return it again.
 */
using System;
using System.IO;

namespace Ragtime.Exchange {

	public class FileGate {

		public readonly string InDirectory;
		public readonly string OutDirectory;
		public readonly string UserDomain;
		public readonly string UserName;
		public readonly string Password;

		public FileGate(string inDirectory, string outDirectory, string userDomain = null, string userName = null, string password = null) {
			InDirectory = inDirectory;
			OutDirectory = outDirectory;
			UserDomain = userDomain;
			UserName = userName;
			Password = password;
		}

		public bool CanReceive => InDirectory.IsNotNullOrEmpty();
		public bool CanSend => OutDirectory.IsNotNullOrEmpty();
		public bool Secured => UserName.IsNotNullOrEmpty();

		public void CheckConnection(bool? checkIn = null, bool? checkOut = null) {
			Impersonate(() => {
				ApplicationError.ThrowIf(CanReceive && !Directory.Exists(InDirectory), $"Директория не существует или недоступна: {InDirectory}");
				ApplicationError.ThrowIf(CanSend && !Directory.Exists(OutDirectory), $"Директория не существует или недоступна: {OutDirectory}");
			});
		}

		/// <summary>
		/// Returns null when InDirectory has no files; otherwise it returns the first file the
		/// enumeration yields, in an order the file system decides.
		/// </summary>
		public InFile Get() {
			ApplicationError.ThrowIf(!CanReceive, "Получение файлов невозможно");
			InFile result = null;
			Impersonate(() => {
				foreach (var f in Directory.EnumerateFiles(InDirectory)) {
					// The InFile constructor runs inside the impersonated action, so its copy from
					// InDirectory uses the gate's credentials.
					result = new InFile(this, f);
					break;
				}
			});
			return result;
		}

		public OutFile BeginPut() {
			ApplicationError.ThrowIf(!CanSend, "Отправка файлов невозможна");
			return new OutFile(this);
		}

		void Impersonate(Action action) {
			if (!Secured) action();
			else
				new Impersonation(UserDomain, UserName, Password).Run(action);
		}

		public class InFile: IDisposable {

			public readonly FileGate Owner;
			public readonly string OriginalFilePath;
			public readonly string Directory;

			public string FilePath { get; private set; }

			internal InFile(FileGate owner, string filePath) {
				Owner = owner;
				OriginalFilePath = filePath;
				// Each instance gets a new GUID folder, so copies of files with the same name
				// never collide.
				Directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				System.IO.Directory.CreateDirectory(Directory);
				FilePath = Path.Combine(Directory, Path.GetFileName(OriginalFilePath));
				File.Copy(OriginalFilePath, FilePath);
			}

			public void Dispose() {
				Close();
			}

			public void Close() {
				Utils.DeleteDirectory(Directory, false, true);
			}

			public void Dequeue() {
				Owner.Impersonate(() => File.Delete(OriginalFilePath));
			}
		}

		public class OutFile: IDisposable {

			public readonly FileGate Owner;
			public readonly string Directory;

			internal OutFile(FileGate owner) {
				Owner = owner;
				Directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				System.IO.Directory.CreateDirectory(Directory);
			}

			public void Enqueue(string fileName) {
				var from = Path.Combine(Directory, fileName);
				var to = Path.Combine(Owner.OutDirectory, fileName);
				// File.Copy is called without overwrite, so it throws if OutDirectory already
				// holds a file with that name.
				Owner.Impersonate(() => File.Copy(from, to));
			}

			public void Dispose() {
				Close();
			}

			public void Close() {
				Utils.DeleteDirectory(Directory, false, true);
			}
		}
	}
}
