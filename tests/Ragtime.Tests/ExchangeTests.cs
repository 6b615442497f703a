using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>The exchange services and types, called as the predefined administrator once the database job is done.</summary>
	public abstract class ExchangeCalls
	{
		protected const string IS = "Ragtime.Exchange.IS";
		protected const string Message = "Ragtime.Exchange.Message";
		protected const string ISType = "40bf6696-0be4-47fd-b0f5-97699f993a00";
		protected const string MessageType = "3afb1935-93c2-4e74-b972-4fcd95470cc6";

		protected readonly TestProgram _Program;
		protected readonly string _User;

		protected ExchangeCalls(TestProgram program)
		{
			_Program = SecurityTests.WaitForDatabase(program);
			_User = SecurityTests.Login(_Program, SecurityTests.Admin, "");
		}

		protected JToken Call(string service, string method, object parameters = null) => _Program.Call(service, method, parameters, _User);

		protected JToken Messages() => Call(Message, "GetTableData_3afb193593c24e74b9724fcd95470cc6", new { args = new { startRow = 0, endRow = 1000 } })["rowData"];
	}

	/// <summary>
	/// Exchange with information systems: the built-in empty IS and its message queue,
	/// through the data service of the running program, as the predefined administrator.
	/// </summary>
	[Collection("program")]
	public class ExchangeTests : ExchangeCalls
	{
		const string EmptyIS = "152e5ac9-d1c9-4df5-acc5-719cc6f71902";

		public ExchangeTests(ProgramFixture fixture) : base(fixture.Program) { }

		[Fact]
		public void EmptyISIsPresentAfterStartWithItsParams()
		{
			var @is = Call("Ragtime.RefObject", "Get", new { typeId = ISType, @ref = EmptyIS });
			Assert.Equal("Отладка", (string)@is["Name"]);
			Assert.Equal(new[] { "WsAddress", "WsPassword" }, @is["Params"].Select(p => (string)p["Name"]));
		}

		[Fact]
		public void CheckParamsOfTheEmptyISAnswersReady()
		{
			var answer = _Program.Post(new { user = _User, calls = new[] { new { service = IS, method = "CheckParams", @params = new { },
				@this = new { Ref = EmptyIS, Params = new[] { new { Name = "WsAddress", Value = "http://127.0.0.1:1/ws" } } } } } });
			Assert.Equal("Готово", (string)answer["results"][0]["result"]);
		}

		/// <summary>Turns the queue of the empty IS on, as an administrator would in its form.</summary>
		void EnableQueue()
		{
			var @is = (JObject)Call("Ragtime.RefObject", "Get", new { typeId = ISType, @ref = EmptyIS });
			@is["Period"] = 60;
			@is["RetryCount"] = 2;
			Call("Ragtime.RefObject", "Write", new { typeId = ISType, data = @is });
		}

		string NewMessage(object data) => (string)Call("Ragtime.RefObject", "Write", new { typeId = MessageType, data })["Ref"];

		/// <summary>Waits until the queue gives the message the status (2 processed); the message's row.</summary>
		JToken WaitForStatus(string @ref, int status)
		{
			for (var i = 0; ; i++)
			{
				var row = Messages().Single(m => (string)m["Ref"] == @ref);
				if ((int)row["Status"] == status)
					return row;
				Assert.True(i < 100, "the message was not processed");
				Thread.Sleep(200);
			}
		}

		[Fact]
		public void PostEmptyOutQueuesAMessageThatIsProcessedWithALog()
		{
			EnableQueue();
			var before = Messages().Select(m => (string)m["Ref"]).ToHashSet();
			Call(IS, "PostEmptyOut", new { isRef = EmptyIS });
			var message = (string)Messages().Single(m => !before.Contains((string)m["Ref"]))["Ref"];
			var row = WaitForStatus(message, 2);
			Assert.Equal(EmptyIS, (string)row["ISRef"]);
			Assert.Equal(2, (int)row["Direction"]);
			Assert.Equal("Пустое сообщение проигнорировано", (string)Call(Message, "GetLastProcessLog", new { @ref = message }));
		}

		[Fact]
		public void RunNowSendsAPendingOutgoingMessage()
		{
			EnableQueue();
			var message = NewMessage(new { ISRef = EmptyIS, Direction = 2, Data2 = "<order><n>1</n></order>" });
			Call(IS, "RunNow", new { isRef = EmptyIS });
			WaitForStatus(message, 2);
			Assert.Equal("Начинаем отсылку...\nПродолжаем отсылку...\nГотово", (string)Call(Message, "GetLastProcessLog", new { @ref = message }));
			Assert.Equal("<order><n>1</n></order>", (string)Call(Message, "GetData", new { @ref = message }));
		}

		[Fact]
		public void ProcessAgainPutsAFailedIncomingMessageBackInTheQueue()
		{
			EnableQueue();
			var message = NewMessage(new { ISRef = EmptyIS, Direction = 1, Status = 3, RetryCount = 2, Data2 = "<a/>" });
			Call(IS, "ProcessAgain", new { refs = new[] { message } });
			Assert.Equal(0, (int)WaitForStatus(message, 2)["RetryCount"]);
			Assert.Equal("Начинаем обработку...\nПродолжаем обработку...\nГотово", (string)Call(Message, "GetLastProcessLog", new { @ref = message }));
		}

		[Fact]
		public void MaintenanceRemovesProcessedMessagesOlderThanTheLifetime()
		{
			// the empty IS keeps 14 days of history
			var old = NewMessage(new { ISRef = EmptyIS, Direction = 2, Status = 2, ProcessDate = DateTimeOffset.UtcNow.AddDays(-15) });
			var newer = NewMessage(new { ISRef = EmptyIS, Direction = 2, Status = 2, ProcessDate = DateTimeOffset.UtcNow.AddDays(-13) });
			// the hourly run is due now: its timer key in Redis expires
			using (var redis = StackExchange.Redis.ConnectionMultiplexer.Connect("localhost"))
				redis.GetDatabase().KeyExpire("[" + ProgramFixture.Database + "]Ragtime.Jobs.Scheduler+Scheduled/Ragtime.Exchange.Maintenance", TimeSpan.FromMilliseconds(1));
			for (var i = 0; Messages().Any(m => (string)m["Ref"] == old); i++)
			{
				Assert.True(i < 100, "the old message was not removed");
				Thread.Sleep(200);
			}
			Assert.Contains(Messages(), m => (string)m["Ref"] == newer);
		}
	}

	/// <summary>
	/// The queue's retries and a FileGate, through tests/Ragtime.Tests.Exchange: a unit that registers
	/// an IS exchanging files through folders (its FolderIS), loaded beside the program on a database of its own.
	/// </summary>
	public class ExchangeFolderISTests : ExchangeCalls, IClassFixture<ExchangeFolderISTests.FolderISProgram>
	{
		public sealed class FolderISProgram : UnitProgram
		{
			public FolderISProgram() : base("tests/Ragtime.Tests.Exchange", "ragtime_exchange_" + Environment.ProcessId) { }
		}

		const string FolderIS = "596098a5-741e-49f9-985f-0ce0e6fad607";

		readonly FolderISProgram _Fixture;

		public ExchangeFolderISTests(FolderISProgram fixture) : base(fixture.Program) => _Fixture = fixture;

		/// <summary>Sets the IS's queue and folders (null: none), as an administrator would in its form.</summary>
		void SetUp(string inDirectory, string outDirectory)
		{
			var @is = (JObject)Call("Ragtime.RefObject", "Get", new { typeId = ISType, @ref = FolderIS });
			@is["Period"] = 60;
			@is["RetryCount"] = 2;
			@is["Params"].Single(p => (string)p["Name"] == "InDirectory")["Value"] = inDirectory;
			@is["Params"].Single(p => (string)p["Name"] == "OutDirectory")["Value"] = outDirectory;
			Call("Ragtime.RefObject", "Write", new { typeId = ISType, data = @is });
		}

		/// <summary>Runs the queue until a message of the IS matches; its row.</summary>
		JToken RunUntil(Func<JToken, bool> match)
		{
			for (var i = 0; ; i++)
			{
				Call(IS, "RunNow", new { isRef = FolderIS });
				Thread.Sleep(300);
				var row = Messages().FirstOrDefault(m => (string)m["ISRef"] == FolderIS && match(m));
				if (row != null)
					return row;
				Assert.True(i < 100, "no message came to the expected state");
			}
		}

		static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ragtime-exchange-" + Guid.NewGuid().ToString("N"))).FullName;

		[Fact]
		public void AFailingMessageIsRetriedUpToTheRetryCountThenFailedAndProcessAgainRequeuesIt()
		{
			// no out folder: sending fails (FileGate refuses), which the queue retries
			SetUp(null, null);
			var message = (string)Call("Ragtime.RefObject", "Write", new { typeId = MessageType, data = new { ISRef = FolderIS, Direction = 2, Data2 = "<order/>" } })["Ref"];
			var failed = RunUntil(m => (string)m["Ref"] == message && (int)m["Status"] != 0);
			Assert.Equal(3, (int)failed["Status"]);
			Assert.Equal(2, (int)failed["RetryCount"]);
			// opening the message leaves its last process log readable
			Call("Ragtime.RefObject", "Get", new { typeId = MessageType, @ref = message });
			Thread.Sleep(500);
			Assert.Contains("Отправка файлов невозможна", (string)Call(Message, "GetLastProcessLog", new { @ref = message }));

			var outDirectory = NewFolder();
			SetUp(null, outDirectory);
			Call(IS, "ProcessAgain", new { refs = new[] { message } });
			RunUntil(m => (string)m["Ref"] == message && (int)m["Status"] == 2);
			Assert.Equal("<order/>", File.ReadAllText(Path.Combine(outDirectory, message + ".xml")));
			Directory.Delete(outDirectory, true);
		}

		[Fact]
		public void AFileDroppedIntoTheInFolderBecomesAnIncomingMessage()
		{
			var inDirectory = NewFolder();
			SetUp(inDirectory, null);
			File.WriteAllText(Path.Combine(inDirectory, "order-7.xml"), "<order n=\"7\"/>");
			var row = RunUntil(m => (int)m["Direction"] == 1 && (int)m["Status"] == 2);
			Assert.Equal("<order n=\"7\"/>", (string)Call(Message, "GetData", new { @ref = (string)row["Ref"] }));
			Assert.Empty(Directory.GetFiles(inDirectory));
			Directory.Delete(inDirectory);
		}

		[Fact]
		public void ParamsOfTheISsAreKeptWhenTheDatabaseJobRunsAgain()
		{
			var inDirectory = NewFolder();
			SetUp(inDirectory, null);
			// another host (as after an update) runs the database job, and so the ISs' sync, on this database again
			using (var again = new TestProgram(_Fixture.Folder, _Fixture.Args(_Fixture.Database + "_again")))
				SecurityTests.WaitForDatabase(again);
			var empty = Call("Ragtime.RefObject", "Get", new { typeId = ISType, @ref = "152e5ac9-d1c9-4df5-acc5-719cc6f71902" });
			Assert.Equal(new[] { "WsAddress", "WsPassword" }, empty["Params"].Select(p => (string)p["Name"]));
			var folder = Call("Ragtime.RefObject", "Get", new { typeId = ISType, @ref = FolderIS });
			Assert.Equal(inDirectory, (string)folder["Params"].Single(p => (string)p["Name"] == "InDirectory")["Value"]);
			Directory.Delete(inDirectory);
		}
	}
}
