using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ragtime.Exchange;

namespace Ragtime.Tests.Exchange
{
	/// <summary>
	/// A test IS exchanging files through a FileGate: each file of its in-folder becomes an incoming
	/// message (and leaves the folder); an outgoing message is written into its out-folder, and fails
	/// (to be retried) while no out-folder is set.
	/// </summary>
	[LinqToDB.Mapping.Table("Ragtime_Exchange_IS", IsColumnAttributeRequired = true)]
	public class FolderIS : IS
	{
		public static readonly Guid REF = Guid.Parse("596098a5-741e-49f9-985f-0ce0e6fad607");

		[Runtime.Init]
		public static void Init() => Register<FolderIS>(REF);

		public FolderIS() => Name = "Папки";

		public override IEnumerable<Param> GetParams() => new[] {
			new Param { Name = "InDirectory", Description = "Папка входящих" },
			new Param { Name = "OutDirectory", Description = "Папка исходящих" } };

		FileGate Gate => new FileGate(Params.FirstOrDefault(_ => _.Name == "InDirectory")?.Value, Params.FirstOrDefault(_ => _.Name == "OutDirectory")?.Value);

		public override void DoBeforeProcessIn(List<string> processLog)
		{
			var gate = Gate;
			if (!gate.CanReceive)
				return;
			for (var file = gate.Get(); file != null; file = gate.Get())
				using (file)
				{
					new Message { ISRef = REF, Direction = MessageDirection.In, Data2 = File.ReadAllText(file.FilePath) }.Write();
					file.Dequeue();
					processLog.Add("Получен файл " + Path.GetFileName(file.OriginalFilePath));
				}
		}

		public override Command DoProcessIn(Message message)
		{
			message.ProcessLog.Add("Принято");
			return Command.Ok;
		}

		public override Command DoSendOut(Message message)
		{
			using (var file = Gate.BeginPut())
			{
				File.WriteAllText(Path.Combine(file.Directory, message.Ref + ".xml"), message.Data);
				file.Enqueue(message.Ref + ".xml");
			}
			message.ProcessLog.Add("Отправлено");
			return Command.Ok;
		}
	}
}
