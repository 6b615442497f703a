// Stand-in for the SQL storages of MiniProfiler (packages MiniProfiler.Providers.SqlServer and
// MiniProfiler.Providers.PostgreSql, not served by the package registry here). MiniProfiler's
// own DatabaseStorageBase does the shared work (table names, creation scripts, rebuilding the
// timing tree); this keeps profilers in the three MiniProfiler tables with plain ADO.NET, plus
// the CustomData column Ragtime keeps its trace in (see CustomData.cs).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace StackExchange.Profiling.Storage
{
	public abstract class SqlStorageBase : DatabaseStorageBase
	{
		protected SqlStorageBase(string connectionString)
			: base(connectionString) { }

		protected SqlStorageBase(string connectionString, string profilersTable, string timingsTable, string clientTimingsTable)
			: base(connectionString, profilersTable, timingsTable, clientTimingsTable) { }

		/// <summary>
		/// The table name as the dialect writes it in SQL.
		/// </summary>
		protected abstract string Table(string name);

		/// <summary>
		/// A column name as the dialect writes it in SQL.
		/// </summary>
		protected abstract string Column(string name);

		/// <summary>
		/// The query with at most count rows.
		/// </summary>
		protected abstract string Top(string select, string rest, int count);

		DbConnection Open()
		{
			var connection = GetConnection();
			if (connection.State != ConnectionState.Open) connection.Open();
			return connection;
		}

		static readonly Dictionary<string, DbType> _Types = new Dictionary<string, DbType>
		{
			["@CustomData"] = DbType.Binary,
			["@RootTimingId"] = DbType.Guid,
			["@ParentTimingId"] = DbType.Guid,
			["@ClientTimingsRedirectCount"] = DbType.Int32,
			["@Name"] = DbType.String,
			["@User"] = DbType.String,
			["@MachineName"] = DbType.String,
			["@CustomLinksJson"] = DbType.String,
			["@CustomTimingsJson"] = DbType.String,
		};

		static DbCommand Command(DbConnection connection, DbTransaction transaction, string sql, params (string Name, object Value)[] parameters)
		{
			var command = connection.CreateCommand();
			command.Transaction = transaction;
			command.CommandText = sql;
			foreach (var (name, value) in parameters)
			{
				var parameter = command.CreateParameter();
				parameter.ParameterName = name;
				parameter.Value = value ?? DBNull.Value;
				// Nulls get their column's type, which the server cannot infer from a bare null.
				if (_Types.TryGetValue(name, out var type)) parameter.DbType = type;
				command.Parameters.Add(parameter);
			}
			return command;
		}

		/// <summary>
		/// Writes the profiler row (or updates it when saved again), then the timings and client
		/// timings not stored yet.
		/// </summary>
		public override void Save(MiniProfiler profiler)
		{
			if (profiler == null) return;
			using var connection = Open();
			using var transaction = connection.BeginTransaction();

			var p = Table(MiniProfilersTable);
			var exists = Convert.ToInt32(Command(connection, transaction,
				$"select count(*) from {p} where {Column("Id")} = @Id", ("@Id", profiler.Id)).ExecuteScalar()) > 0;
			var values = new (string, object)[]
			{
				("@Id", profiler.Id),
				("@RootTimingId", profiler.Root?.Id),
				("@Name", Cut(profiler.Name, 200)),
				("@Started", profiler.Started),
				("@DurationMilliseconds", profiler.DurationMilliseconds),
				("@User", Cut(profiler.User, 100)),
				("@HasUserViewed", profiler.HasUserViewed),
				("@MachineName", Cut(profiler.MachineName, 100)),
				("@CustomLinksJson", profiler.CustomLinksJson),
				("@ClientTimingsRedirectCount", profiler.ClientTimingsRedirectCount),
				("@CustomData", profiler.CustomData),
			};
			// A second Save of the same id updates duration, viewed flag, links, redirect count
			// and custom data (custom data only when the new value is not null). MiniProfiler's
			// own SQL storages instead insert the profiler row only when its id is absent and
			// leave an existing row unchanged.
			if (exists)
				Command(connection, transaction,
					$"update {p} set {Column("DurationMilliseconds")} = @DurationMilliseconds, {Column("HasUserViewed")} = @HasUserViewed, " +
					$"{Column("CustomLinksJson")} = @CustomLinksJson, {Column("ClientTimingsRedirectCount")} = @ClientTimingsRedirectCount, " +
					$"{Column("CustomData")} = coalesce(@CustomData, {Column("CustomData")}) where {Column("Id")} = @Id", values).ExecuteNonQuery();
			else
				Command(connection, transaction,
					$"insert into {p} ({Column("Id")}, {Column("RootTimingId")}, {Column("Name")}, {Column("Started")}, {Column("DurationMilliseconds")}, " +
					$"{Column("User")}, {Column("HasUserViewed")}, {Column("MachineName")}, {Column("CustomLinksJson")}, {Column("ClientTimingsRedirectCount")}, {Column("CustomData")}) " +
					"values (@Id, @RootTimingId, @Name, @Started, @DurationMilliseconds, @User, @HasUserViewed, @MachineName, @CustomLinksJson, @ClientTimingsRedirectCount, @CustomData)",
					values).ExecuteNonQuery();

			var timings = new List<Timing>();
			if (profiler.Root != null)
			{
				profiler.Root.MiniProfilerId = profiler.Id;
				FlattenTimings(profiler.Root, timings);
			}
			var t = Table(MiniProfilerTimingsTable);
			var storedTimings = ReadIds(connection, transaction, t, profiler.Id);
			foreach (var timing in timings.Where(a => !storedTimings.Contains(a.Id)))
				Command(connection, transaction,
					$"insert into {t} ({Column("Id")}, {Column("MiniProfilerId")}, {Column("ParentTimingId")}, {Column("Name")}, {Column("DurationMilliseconds")}, " +
					$"{Column("StartMilliseconds")}, {Column("IsRoot")}, {Column("Depth")}, {Column("CustomTimingsJson")}) " +
					"values (@Id, @MiniProfilerId, @ParentTimingId, @Name, @DurationMilliseconds, @StartMilliseconds, @IsRoot, @Depth, @CustomTimingsJson)",
					("@Id", timing.Id),
					("@MiniProfilerId", profiler.Id),
					("@ParentTimingId", timing.IsRoot ? null : (object)timing.ParentTimingId),
					("@Name", Cut(timing.Name, 200) ?? ""),
					("@DurationMilliseconds", timing.DurationMilliseconds ?? 0),
					("@StartMilliseconds", timing.StartMilliseconds),
					("@IsRoot", timing.IsRoot),
					("@Depth", timing.Depth),
					("@CustomTimingsJson", timing.CustomTimingsJson)).ExecuteNonQuery();

			var clientTimings = profiler.ClientTimings?.Timings;
			if (clientTimings != null)
			{
				var c = Table(MiniProfilerClientTimingsTable);
				var storedClientTimings = ReadIds(connection, transaction, c, profiler.Id);
				foreach (var timing in clientTimings)
				{
					if (timing.Id == Guid.Empty) timing.Id = Guid.NewGuid();
					if (storedClientTimings.Contains(timing.Id)) continue;
					Command(connection, transaction,
						$"insert into {c} ({Column("Id")}, {Column("MiniProfilerId")}, {Column("Name")}, {Column("Start")}, {Column("Duration")}) " +
						"values (@Id, @MiniProfilerId, @Name, @Start, @Duration)",
						("@Id", timing.Id),
						("@MiniProfilerId", profiler.Id),
						("@Name", Cut(timing.Name, 200) ?? ""),
						("@Start", timing.Start),
						("@Duration", timing.Duration)).ExecuteNonQuery();
				}
			}

			transaction.Commit();
		}

		HashSet<Guid> ReadIds(DbConnection connection, DbTransaction transaction, string table, Guid profilerId)
		{
			var result = new HashSet<Guid>();
			using var reader = Command(connection, transaction,
				$"select {Column("Id")} from {table} where {Column("MiniProfilerId")} = @MiniProfilerId", ("@MiniProfilerId", profilerId)).ExecuteReader();
			while (reader.Read()) result.Add(reader.GetGuid(0));
			return result;
		}

		static string Cut(string value, int length) => value == null || value.Length <= length ? value : value.Substring(0, length);

		/// <summary>
		/// The profiler with its timing tree and client timings; null when none has the id.
		/// </summary>
		public override MiniProfiler Load(Guid id)
		{
			using var connection = Open();
			MiniProfiler profiler;
			using (var reader = Command(connection, null,
				$"select {Column("Id")}, {Column("RootTimingId")}, {Column("Name")}, {Column("Started")}, {Column("DurationMilliseconds")}, {Column("User")}, " +
				$"{Column("HasUserViewed")}, {Column("MachineName")}, {Column("CustomLinksJson")}, {Column("ClientTimingsRedirectCount")}, {Column("CustomData")} " +
				$"from {Table(MiniProfilersTable)} where {Column("Id")} = @Id", ("@Id", id)).ExecuteReader())
			{
				if (!reader.Read()) return null;
				profiler = new MiniProfiler
				{
					Id = reader.GetGuid(0),
					RootTimingId = reader.IsDBNull(1) ? (Guid?)null : reader.GetGuid(1),
					Name = reader.IsDBNull(2) ? null : reader.GetString(2),
					Started = DateTime.SpecifyKind(reader.GetDateTime(3), DateTimeKind.Utc),
					DurationMilliseconds = Convert.ToDecimal(reader.GetValue(4)),
					User = reader.IsDBNull(5) ? null : reader.GetString(5),
					HasUserViewed = Convert.ToBoolean(reader.GetValue(6)),
					MachineName = reader.IsDBNull(7) ? null : reader.GetString(7),
					CustomLinksJson = reader.IsDBNull(8) ? null : reader.GetString(8),
					ClientTimingsRedirectCount = reader.IsDBNull(9) ? (int?)null : Convert.ToInt32(reader.GetValue(9)),
				};
				profiler.CustomData = reader.IsDBNull(10) ? null : (byte[])reader.GetValue(10);
			}

			var timings = new List<Timing>();
			using (var reader = Command(connection, null,
				$"select {Column("Id")}, {Column("ParentTimingId")}, {Column("Name")}, {Column("DurationMilliseconds")}, {Column("StartMilliseconds")}, {Column("CustomTimingsJson")} " +
				$"from {Table(MiniProfilerTimingsTable)} where {Column("MiniProfilerId")} = @Id order by {Column("StartMilliseconds")}", ("@Id", id)).ExecuteReader())
			{
				while (reader.Read())
					timings.Add(new Timing
					{
						Id = reader.GetGuid(0),
						ParentTimingId = reader.IsDBNull(1) ? Guid.Empty : reader.GetGuid(1),
						Name = reader.GetString(2),
						DurationMilliseconds = Convert.ToDecimal(reader.GetValue(3)),
						StartMilliseconds = Convert.ToDecimal(reader.GetValue(4)),
						CustomTimingsJson = reader.IsDBNull(5) ? null : reader.GetString(5),
						MiniProfilerId = id,
					});
			}

			var clientTimings = new List<ClientTiming>();
			using (var reader = Command(connection, null,
				$"select {Column("Id")}, {Column("Name")}, {Column("Start")}, {Column("Duration")} " +
				$"from {Table(MiniProfilerClientTimingsTable)} where {Column("MiniProfilerId")} = @Id order by {Column("Start")}", ("@Id", id)).ExecuteReader())
			{
				while (reader.Read())
					clientTimings.Add(new ClientTiming
					{
						Id = reader.GetGuid(0),
						Name = reader.GetString(1),
						Start = Convert.ToDecimal(reader.GetValue(2)),
						Duration = Convert.ToDecimal(reader.GetValue(3)),
						MiniProfilerId = id,
					});
			}

			ConnectTimings(profiler, timings, clientTimings);
			return profiler;
		}

		public override void SetUnviewed(string user, Guid id) => SetViewed(user, id, false);

		public override void SetViewed(string user, Guid id) => SetViewed(user, id, true);

		void SetViewed(string user, Guid id, bool viewed)
		{
			using var connection = Open();
			var sql = $"update {Table(MiniProfilersTable)} set {Column("HasUserViewed")} = @Viewed where {Column("Id")} = @Id";
			// A null user here updates the row whatever its User column holds. MiniProfiler's own
			// SQL storages always add the user condition, so there a null user matches no row.
			if (user == null)
				Command(connection, null, sql, ("@Viewed", viewed), ("@Id", id)).ExecuteNonQuery();
			else
				Command(connection, null, sql + $" and {Column("User")} = @User", ("@Viewed", viewed), ("@Id", id), ("@User", user)).ExecuteNonQuery();
		}

		/// <summary>
		/// Profilers of the user not viewed yet, oldest first.
		/// </summary>
		public override List<Guid> GetUnviewedIds(string user)
		{
			using var connection = Open();
			var result = new List<Guid>();
			using var reader = Command(connection, null,
				$"select {Column("Id")} from {Table(MiniProfilersTable)} where {Column("User")} = @User and {Column("HasUserViewed")} = @Viewed order by {Column("Started")}",
				("@User", user), ("@Viewed", false)).ExecuteReader();
			while (reader.Read()) result.Add(reader.GetGuid(0));
			return result;
		}

		/// <summary>
		/// Ids of up to maxResults profilers started within the given bounds.
		/// </summary>
		public override IEnumerable<Guid> List(int maxResults, DateTime? start = null, DateTime? finish = null, ListResultsOrder orderBy = ListResultsOrder.Descending)
		{
			using var connection = Open();
			var where = new List<string>();
			var parameters = new List<(string, object)>();
			if (start != null) { where.Add($"{Column("Started")} >= @Start"); parameters.Add(("@Start", start.Value)); }
			if (finish != null) { where.Add($"{Column("Started")} <= @Finish"); parameters.Add(("@Finish", finish.Value)); }
			var rest = (where.Count > 0 ? " where " + string.Join(" and ", where) : "")
				+ $" order by {Column("Started")} " + (orderBy == ListResultsOrder.Descending ? "desc" : "asc");
			var sql = Top($"select {Column("Id")} from {Table(MiniProfilersTable)}", rest, maxResults);
			var result = new List<Guid>();
			using var reader = Command(connection, null, sql, parameters.ToArray()).ExecuteReader();
			while (reader.Read()) result.Add(reader.GetGuid(0));
			return result;
		}

		/// <summary>
		/// Each async member runs its synchronous twin on a thread-pool thread through Task.Run.
		/// MiniProfiler's own SQL storages issue asynchronous database calls instead.
		/// </summary>
		public override Task SaveAsync(MiniProfiler profiler) => Task.Run(() => Save(profiler));
		public override Task<MiniProfiler> LoadAsync(Guid id) => Task.Run(() => Load(id));
		public override Task SetUnviewedAsync(string user, Guid id) => Task.Run(() => SetUnviewed(user, id));
		public override Task SetViewedAsync(string user, Guid id) => Task.Run(() => SetViewed(user, id));
		public override Task<List<Guid>> GetUnviewedIdsAsync(string user) => Task.Run(() => GetUnviewedIds(user));
		public override Task<IEnumerable<Guid>> ListAsync(int maxResults, DateTime? start = null, DateTime? finish = null, ListResultsOrder orderBy = ListResultsOrder.Descending)
			=> Task.Run(() => List(maxResults, start, finish, orderBy));
	}
}
