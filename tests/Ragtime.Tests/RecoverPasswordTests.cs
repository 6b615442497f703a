/*
 * Password recovery and invitation mails are tested against a program with its own database and
 * host id, whose mail settings point at an SmtpSink. MailProgram, the class fixture, creates the
 * database, starts the program and logs in once the database job is done. On dispose it stops the
 * program and the sink, then drops the database. SmtpSink listens on a free loopback port and
 * serves each connection on its own thread with bare SMTP replies. It queues each DATA body in a
 * blocking collection, from which Next and TryNext take; Body then decodes the text after the
 * headers.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// Password recovery by mail: a program of its own (its own database and host id) whose ragtime:mail
	/// settings point at a small SMTP sink of the test.
	/// </summary>
	[Collection("program")]
	public class RecoverPasswordTests : IClassFixture<RecoverPasswordTests.MailProgram>
	{
		const string Service = "Ragtime.Security.User";
		/// <summary>
		/// The process id in the name gives each concurrent test process a database of its own.
		/// </summary>
		static readonly string Database = "ragtime_mail_" + Environment.ProcessId;

		/// <summary>The program of these tests and its SMTP sink; Admin is a token taken at start.</summary>
		public sealed class MailProgram : IDisposable
		{
			/// <summary>
			/// A field initializer runs before the constructor body, so Smtp.Port is already known
			/// when the program's arguments are built.
			/// </summary>
			public readonly SmtpSink Smtp = new SmtpSink();
			public readonly TestProgram Program;
			public readonly string Admin;

			public MailProgram()
			{
				ProgramFixture.NewDatabase(Database);
				Program = new TestProgram("--ragtime:data:Db:Main:Database=" + Database, "--ragtime:host:Id=" + Database,
					"--ragtime:mail:Host=127.0.0.1", "--ragtime:mail:Port=" + Smtp.Port);
				// WaitForDatabase returns the program it was given, so the login only happens once
				// the database job has finished.
				Admin = SecurityTests.Login(SecurityTests.WaitForDatabase(Program), SecurityTests.Admin, "");
			}

			/// <summary>
			/// The program is stopped before the sink and the database, so nothing of it still uses
			/// either when they go.
			/// </summary>
			public void Dispose()
			{
				Program.Dispose();
				Smtp.Dispose();
				ProgramFixture.NewDatabase(Database, drop: true);
			}
		}

		readonly MailProgram _Mail;
		public RecoverPasswordTests(MailProgram mail) => _Mail = mail;

		[Fact]
		public void RecoveryMailTokenSetsANewPasswordOnceAndExpires()
		{
			var smtp = _Mail.Smtp;
			var program = _Mail.Program;
			var admin = SecurityTests.Login(program, SecurityTests.Admin, "");
			// GetCurrent gives the user's Ref; the whole user record is then read so that only
			// Email changes when it is written back.
			var me = program.Call("Ragtime.RefObject", "Get", new { typeId = SecurityTests.UserType, @ref = program.Call(Service, "GetCurrent", null, admin)["Ref"] }, admin);
			me["Email"] = "admin@localhost";
			program.Call("Ragtime.RefObject", "Write", new { typeId = SecurityTests.UserType, data = me }, admin);

			// Called without a user token; here the user is found by email, while the second
			// request further down passes the login name.
			program.Call(Service, "InitiateRecoverPassword", new { userId = "admin@localhost" });
			var mail = smtp.Next();
			Assert.Contains("To: admin@localhost", mail);
			// The token is the run of word characters after the change-password link in the
			// decoded body.
			var token = Regex.Match(SmtpSink.Body(mail), "#ChangePassword\\?token=(\\w+)").Groups[1].Value;
			Assert.Equal(SecurityTests.Admin, (string)program.Call(Service, "GetUserLoginName", new { token }));

			program.Call(Service, "CompleteRecoverPassword", new { token, password = "recovered" });
			// The old empty password no longer logs in.
			Assert.Equal("Неверное имя пользователя или пароль", SecurityTests.Refused(() => SecurityTests.Login(program, SecurityTests.Admin, "")));
			SecurityTests.Login(program, SecurityTests.Admin, "recovered");

			// A used, unknown or missing token is refused, and the password stays.
			const string stale = "Ссылка, по которой Вы пытаетесь сменить пароль, устарела";
			// A token already used, a random 32-hex-digit one and null each get the same message.
			foreach (var bad in new[] { token, Guid.NewGuid().ToString("N"), null })
				Assert.Equal(stale, SecurityTests.Refused(() => program.Call(Service, "CompleteRecoverPassword", new { token = bad, password = "stolen" })));
			SecurityTests.Login(program, SecurityTests.Admin, "recovered");

			// An expired token is refused.
			program.Call(Service, "InitiateRecoverPassword", new { userId = SecurityTests.Admin });
			token = Regex.Match(SmtpSink.Body(smtp.Next()), "token=(\\w+)").Groups[1].Value;
			// Moves the expiry of the fresh token one minute into the past directly in the table;
			// the count of 1 shows exactly one user held it.
			using (var db = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={Database};Username=ragtime;Password=ragtime"))
			{
				db.Open();
				using var command = new Npgsql.NpgsqlCommand("update \"Ragtime_Security_User\" set \"RecoverPasswordTokenExpireDate\" = now() - interval '1 minute' where \"RecoverPasswordToken\" = @token", db);
				command.Parameters.AddWithValue("token", token);
				Assert.Equal(1, command.ExecuteNonQuery());
			}
			Assert.Equal(stale, SecurityTests.Refused(() => program.Call(Service, "CompleteRecoverPassword", new { token, password = "late" })));
		}

		[Fact]
		public void InvitationMailLetsTheNewUserSetHisPassword()
		{
			var program = _Mail.Program;
			// Eight hex digits keep names unique across tests that share this fixture's database.
			var name = "new-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// Written with the fixture's admin token.
			program.Call("Ragtime.RefObject", "Write", new { typeId = SecurityTests.UserType, data = new { Name = name, Active = true, Email = name + "@localhost" } }, _Mail.Admin);

			program.Call(Service, "SendInvitation", new { userNames = new[] { name } }, _Mail.Admin);
			var mail = _Mail.Smtp.Next();
			Assert.Contains("To: " + name + "@localhost", mail);
			var body = SmtpSink.Body(mail);
			Assert.Contains("Ваше имя пользователя: " + name, body);
			var token = Regex.Match(body, "#ChangePassword\\?token=(\\w+)").Groups[1].Value;
			// The invitation's token is completed through the same call as a recovery token.
			program.Call(Service, "CompleteRecoverPassword", new { token, password = "mine" });
			SecurityTests.Login(program, name, "mine");
		}
	}

	/// <summary>
	/// Accepts SMTP sessions on a free port of 127.0.0.1 and keeps each message (headers and body as sent).
	/// </summary>
	public sealed class SmtpSink : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system pick a free port, which Port reads back from the bound endpoint.
		/// </summary>
		readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
		/// <summary>
		/// A blocking collection lets Next wait for a message that a session thread adds later.
		/// </summary>
		readonly BlockingCollection<string> _Messages = new BlockingCollection<string>();
		public int Port => ((IPEndPoint)_Listener.LocalEndpoint).Port;

		public SmtpSink()
		{
			_Listener.Start();
			// A background thread does not keep the test process alive.
			new Thread(Accept) { IsBackground = true }.Start();
		}

		// A session a thread: the program's SMTP clients may keep their connections open.
		void Accept()
		{
			// Stop on dispose makes AcceptTcpClient throw, and the catch below ends the loop
			// quietly.
			try
			{
				while (true)
				{
					var client = _Listener.AcceptTcpClient();
					new Thread(() => Session(client)) { IsBackground = true }.Start();
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
			{
			}
		}

		void Session(TcpClient client)
		{
			try
			{
				using var _ = client;
				using var stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.ASCII);
				var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
				writer.WriteLine("220 localhost");
				// ReadLine returns null when the client closes the connection, which ends the
				// session.
				for (string line; (line = reader.ReadLine()) != null;)
				{
					// The first word of the line, upper-cased: for example MAIL FROM:<a@b> gives
					// MAIL, and every verb other than DATA or QUIT gets 250.
					var verb = line.Split(' ')[0].ToUpperInvariant();
					if (verb == "DATA")
					{
						writer.WriteLine("354 end with .");
						var message = new StringBuilder();
						// Reads until a lone dot or the end of the stream; a dot-stuffed line such
						// as ..x becomes .x, and each line gets CRLF back, so the message ends
						// with CRLF.
						for (string data; (data = reader.ReadLine()) != "." && data != null;)
							message.Append(data.StartsWith("..") ? data.Substring(1) : data).Append("\r\n");
						// A message cut short by a closed connection is queued as well.
						_Messages.Add(message.ToString());
						writer.WriteLine("250 queued");
					}
					else if (verb == "QUIT")
					{
						writer.WriteLine("221 bye");
						break;
					}
					else
						writer.WriteLine("250 ok");
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
			{
			}
		}

		/// <summary>The next message, waiting for it at most 30 seconds.</summary>
		public string Next()
		{
			// The assert fails the test when nothing arrives within 30 seconds.
			Assert.True(_Messages.TryTake(out var message, TimeSpan.FromSeconds(30)), "no mail arrived");
			return message;
		}

		/// <summary>The next message arriving within <paramref name="wait"/>, or null.</summary>
		public string TryNext(TimeSpan wait) => _Messages.TryTake(out var message, wait) ? message : null;

		/// <summary>The text of a message's body (UTF-8, base64 when the headers say so).</summary>
		public static string Body(string message)
		{
			// Headers and body are split at the first blank line; a message without one has no
			// second part, and indexing parts[1] then throws.
			var parts = message.Split("\r\n\r\n", 2);
			// The headers are matched as a substring, and all whitespace, line breaks included, is
			// stripped from a base64 body before decoding.
			return parts[0].Contains("Content-Transfer-Encoding: base64")
				? Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(parts[1], "\\s", "")))
				: parts[1];
		}

		public void Dispose()
		{
			// Stopping the listener ends the accept loop; a session that adds after the collection
			// is disposed gets ObjectDisposedException, which its catch swallows.
			_Listener.Stop();
			_Messages.Dispose();
		}
	}
}
