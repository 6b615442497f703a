namespace Ragtime.Jobs {

	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Metadata.MetadataAttribute(
		"H4sIAAAAAAAACo2U34rTQBTGX2WY+3S37bZUaLqU7BYr/qOsV+LFbHO2BCaZmpmKe9ddRVYUe6deiOIbtIuRYm37CmeexFfwJKuLBomBXAwnk9/3fecc8mO1be8/DSV7ArEOVOTyamWXM4iGyg+ikcsn5sRp8f1O+0AY4UmhNev7Lm+0btTrXqPrVGvNqrNX2606rW636xz0as3WYb3n7TUbnN0VIeixGILLB2JkghAqt9Sxvnrhcjr3oxPFO+1eANL/Ve37nB2djumkTUweOHsQVG4Gvg/kzsQTyAoDEP69SJ7+Lu38DTkKjIR/cDwxNllMfI/f7awMylPhWIKBa1vHSskc7B3O8RITO7UXmOAaN2XAPRHIQipZJOYbe27P7IzhhuBLXOA3XJbyLSJ6hiALFD7gBr+mfhlu7TQNQDHmJPi6jMId0FqMitv8iWyf4Yq68oV0EkzYkDQ3uLAvs04tMSkjdRjHKi4U+pzHUsNw8WfXSgndj9Uoplz/2Z21fU7kKQ1obl8Qf0lCDC/tK9yS7CqLmrooOykakxQpfQCPJ6CLt+2jPU83g0zMaGTZdpSRGYCeSJMPlrt0W1Ht6gYd+wbCh49y8m/tM0q+ppVfZZ/vXP8aOj8B17pyTU8EAAA="
	, true)]
	[Metadata.MetadataLocationAttribute("Ragtime", "Ragtime.Jobs.JobInfo", "Ragtime.Jobs.JobInfo", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Jobs\JobInfo.metadata")]
	[Metadata.MetadataItemAttribute(typeof(JobInfo), "58933c5a-1261-4201-8aaa-df268e3fc465", "")]
	[LinqToDB.Mapping.TableAttribute("JobInfo", IsColumnAttributeRequired = true)]
	public class JobInfo {

		/// <summary>
		/// Данные атрибута
		/// </summary>
		public static Metadata.DataClass Metadata {
			get => Ragtime.Metadata.Cataloque.GetItem<Metadata.DataClass>(typeof(JobInfo), true);
		}

		/// <summary>
		/// Данные атрибута
		/// </summary>
		public Metadata.DataClass GetMetadata() => Metadata;

		private string ΞId; 
		
		[LinqToDB.Mapping.ColumnAttribute("Id", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Id", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Id {
			get {
				return ΞId;
			}
			set {
				ΞId = value;
			}
		}

		public static Metadata.Field IdMetadata {
			get => Metadata.Fields.Get("Id");
		}

		private string ΞTitle; 
		
		[LinqToDB.Mapping.ColumnAttribute("Title", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Title", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Title {
			get {
				return ΞTitle;
			}
			set {
				ΞTitle = value;
			}
		}

		public static Metadata.Field TitleMetadata {
			get => Metadata.Fields.Get("Title");
		}

		private bool ΞCompleted; 
		
		[LinqToDB.Mapping.ColumnAttribute("Completed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Data.ColumnDeclarationAttribute(Name = "Completed", DataType = LinqToDB.DataType.Boolean)]
		public bool Completed {
			get {
				return ΞCompleted;
			}
			set {
				ΞCompleted = value;
			}
		}

		public static Metadata.Field CompletedMetadata {
			get => Metadata.Fields.Get("Completed");
		}

		private bool ΞFailed; 
		
		[LinqToDB.Mapping.ColumnAttribute("Failed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Data.ColumnDeclarationAttribute(Name = "Failed", DataType = LinqToDB.DataType.Boolean)]
		public bool Failed {
			get {
				return ΞFailed;
			}
			set {
				ΞFailed = value;
			}
		}

		public static Metadata.Field FailedMetadata {
			get => Metadata.Fields.Get("Failed");
		}

		private bool ΞCanCancel; 
		
		[LinqToDB.Mapping.ColumnAttribute("CanCancel", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Data.ColumnDeclarationAttribute(Name = "CanCancel", DataType = LinqToDB.DataType.Boolean)]
		public bool CanCancel {
			get {
				return ΞCanCancel;
			}
			set {
				ΞCanCancel = value;
			}
		}

		public static Metadata.Field CanCancelMetadata {
			get => Metadata.Fields.Get("CanCancel");
		}

		private string ΞMessage; 
		
		[LinqToDB.Mapping.ColumnAttribute("Message", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Message", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Message {
			get {
				return ΞMessage;
			}
			set {
				ΞMessage = value;
			}
		}

		public static Metadata.Field MessageMetadata {
			get => Metadata.Fields.Get("Message");
		}

		private string ΞError; 
		
		[LinqToDB.Mapping.ColumnAttribute("Error", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Error", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Error {
			get {
				return ΞError;
			}
			set {
				ΞError = value;
			}
		}

		public static Metadata.Field ErrorMetadata {
			get => Metadata.Fields.Get("Error");
		}

		private string ΞProgress; 
		
		[LinqToDB.Mapping.ColumnAttribute("Progress", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Progress", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Progress {
			get {
				return ΞProgress;
			}
			set {
				ΞProgress = value;
			}
		}

		public static Metadata.Field ProgressMetadata {
			get => Metadata.Fields.Get("Progress");
		}

		private bool ΞCancellationRequested; 
		
		[LinqToDB.Mapping.ColumnAttribute("CancellationRequested", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Data.ColumnDeclarationAttribute(Name = "CancellationRequested", DataType = LinqToDB.DataType.Boolean)]
		public bool CancellationRequested {
			get {
				return ΞCancellationRequested;
			}
			set {
				ΞCancellationRequested = value;
			}
		}

		public static Metadata.Field CancellationRequestedMetadata {
			get => Metadata.Fields.Get("CancellationRequested");
		}

		private string ΞResult; 
		
		[LinqToDB.Mapping.ColumnAttribute("Result", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Result", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Result {
			get {
				return ΞResult;
			}
			set {
				ΞResult = value;
			}
		}

		public static Metadata.Field ResultMetadata {
			get => Metadata.Fields.Get("Result");
		}

		private LogItem[] ΞLog; 
		
		[LinqToDB.Mapping.ColumnAttribute("Log", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Log", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
		public LogItem[] Log {
			get {
				return ΞLog;
			}
			set {
				ΞLog = value;
			}
		}

		public static Metadata.Field LogMetadata {
			get => Metadata.Fields.Get("Log");
		}

		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : ViewModel.IRuleSet {

			public ViewModel.FieldState Id = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = true
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Title = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Completed = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Failed = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState CanCancel = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Message = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Error = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Progress = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState CancellationRequested = new ViewModel.FieldState {
				  ReadOnly = true
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Result = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Log = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public RuleSet() {
			}

			/// <summary>
			/// Выполняет действие переданное в качестве параметра над всеми правилами в перечне
			/// </summary>
			/// <param name="action"></param>
			public void ForEach(System.Action<ViewModel.FieldState> action) {
				if (action == null)
					return;
				action(Id);
				action(Title);
				action(Completed);
				action(Failed);
				action(CanCancel);
				action(Message);
				action(Error);
				action(Progress);
				action(CancellationRequested);
				action(Result);
				action(Log);
			}

			/// <summary>
			/// Переводит все поля в режим только для чтения, делая отображение только для чтения
			/// </summary>
			public void ReadOnly() => ForEach(a => a.ReadOnly = true);

			/// <summary>
			/// Переводит все рекомендуемые поля в обязательные для заполнения
			/// </summary>
			public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
		}
	}

	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Metadata.MetadataAttribute(
		"H4sIAAAAAAAACo2T3U7bQBCFX2W19w4/SQmV4qDa5icItRWkD7CJ19FKjjfybiq4g6hqL1IVCSHBFQiewG0TKQKSvMLsk/QVOjF1qwS39M6e9fnOzJn1j/tpZeOwHZL3PFZCRjZdKSxTwqOm9EXUsmlXB9Y63ahWPKaZGzKlSM23aam4Uiw7L15a61vOmlV6VXQtxymuWeVVp7TpemXXcTxKXrM2Vx3W5DbdZy0t2rywKxvq8cCme7JV07xNyTtRcFlHp/5wAQlMYWROzGcC9zCB75AQc4zVrzAxPdOn1cqW4KH/i7LPA0rqRx183O4KnxJPNhFzg4A+6u8gSQ12hO9z5Ou4yylZmmfUsbUMgoPy2fubIFBcZ7gz7GAID+b0ifaAY3ZCH2X6zTiW8Z/io/wWRjClpBZpHkcs/EsbmarOD3WGUzrGRSxwFtv/x/dDuMMkek80HtdMhCpfdo2xD3DiCWY+hslcgHtC6Rxao9vKZ12ZHq4hgQFu7xPSEnNKcIqx+YCFY3jAwkdcNwb7nMkOU29jGYgQ6bPrmPk1pAwzt0sEDs0XvCcnM58BGo/Rqw9DAtPZRGg7wn5G6XTf0uPUfMEr12h+sPP/Zuesfen3/1T9Ce9egcaEAwAA"
	, true)]
	[Metadata.MetadataLocationAttribute("Ragtime", "Ragtime.Jobs.LogItem", "Ragtime.Jobs.LogItem", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Jobs\LogItem.metadata")]
	[Ragtime.Metadata.MetadataItemAttribute(typeof(LogItem), "43137b59-8fb6-4a3c-bb36-72b4ecd7cbbd", "")]
	[LinqToDB.Mapping.TableAttribute("LogItem", IsColumnAttributeRequired = true)]
	public class LogItem {

		/// <summary>
		/// Данные атрибута
		/// </summary>
		public static Metadata.DataClass Metadata {
			get => Ragtime.Metadata.Cataloque.GetItem<Metadata.DataClass>(typeof(LogItem), true);
		}

		/// <summary>
		/// Данные атрибута
		/// </summary>
		public Metadata.DataClass GetMetadata() => Metadata;

		private System.Guid ΞRef; 
		
		[LinqToDB.Mapping.ColumnAttribute("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Data.ColumnDeclarationAttribute(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
		public System.Guid Ref {
			get {
				return ΞRef;
			}
			set {
				ΞRef = value;
			}
		}

		public static Metadata.Field RefMetadata {
			get => Metadata.Fields.Get("Ref");
		}

		private System.DateTimeOffset ΞTime; 
		
		[LinqToDB.Mapping.ColumnAttribute("Time", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
		[Data.ColumnDeclarationAttribute(Name = "Time", DataType = LinqToDB.DataType.DateTimeOffset)]
		public System.DateTimeOffset Time {
			get {
				return ΞTime;
			}
			set {
				ΞTime = value;
			}
		}

		public static Metadata.Field TimeMetadata {
			get => Metadata.Fields.Get("Time");
		}

		private ErrorSeverity ΞSeverity; 
		
		[LinqToDB.Mapping.ColumnAttribute("Severity", CanBeNull = false, DataType = LinqToDB.DataType.Int16)]
		[Data.ColumnDeclarationAttribute(Name = "Severity", DataType = LinqToDB.DataType.Int16)]
		public ErrorSeverity Severity {
			get {
				return ΞSeverity;
			}
			set {
				ΞSeverity = value;
			}
		}

		public static Metadata.Field SeverityMetadata {
			get => Metadata.Fields.Get("Severity");
		}

		public string SeverityPresentation { get => Presentation.Service.Get(new System.Guid("06f73c38-547b-43e1-a0a7-9cbe10475903"), Severity); }
		private string ΞSeverityText; 
		
		[LinqToDB.Mapping.ColumnAttribute("SeverityText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "SeverityText", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string SeverityText {
			get {
				return ΞSeverityText;
			}
			set {
				ΞSeverityText = value;
			}
		}

		public static Metadata.Field SeverityTextMetadata {
			get => Metadata.Fields.Get("SeverityText");
		}

		private string ΞText; 
		
		[LinqToDB.Mapping.ColumnAttribute("Text", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Text", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Text {
			get {
				return ΞText;
			}
			set {
				ΞText = value;
			}
		}

		public static Metadata.Field TextMetadata {
			get => Metadata.Fields.Get("Text");
		}

		private string ΞDetails; 
		
		[LinqToDB.Mapping.ColumnAttribute("Details", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Details", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Details {
			get {
				return ΞDetails;
			}
			set {
				ΞDetails = value;
			}
		}

		public static Metadata.Field DetailsMetadata {
			get => Metadata.Fields.Get("Details");
		}

		private string ΞDebug; 
		
		[LinqToDB.Mapping.ColumnAttribute("Debug", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "Debug", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string Debug {
			get {
				return ΞDebug;
			}
			set {
				ΞDebug = value;
			}
		}

		public static Metadata.Field DebugMetadata {
			get => Metadata.Fields.Get("Debug");
		}

		private bool ΞHasProfilingData; 
		
		[LinqToDB.Mapping.ColumnAttribute("HasProfilingData", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Data.ColumnDeclarationAttribute(Name = "HasProfilingData", DataType = LinqToDB.DataType.Boolean)]
		public bool HasProfilingData {
			get {
				return ΞHasProfilingData;
			}
			set {
				ΞHasProfilingData = value;
			}
		}

		public static Metadata.Field HasProfilingDataMetadata {
			get => Metadata.Fields.Get("HasProfilingData");
		}

		private string ΞProfilingData; 
		
		[LinqToDB.Mapping.ColumnAttribute("ProfilingData", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Data.ColumnDeclarationAttribute(Name = "ProfilingData", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public string ProfilingData {
			get {
				return ΞProfilingData;
			}
			set {
				ΞProfilingData = value;
			}
		}

		public static Metadata.Field ProfilingDataMetadata {
			get => Metadata.Fields.Get("ProfilingData");
		}

		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : ViewModel.IRuleSet {

			public ViewModel.FieldState Ref = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = true
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Time = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			[Newtonsoft.Json.JsonIgnore()]
			public ViewModel.FieldState Severity = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState SeverityText = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Text = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Details = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState Debug = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public ViewModel.FieldState HasProfilingData = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			[Newtonsoft.Json.JsonIgnore()]
			public ViewModel.FieldState ProfilingData = new ViewModel.FieldState {
				  ReadOnly = false
				, Hidden = false
				, Required = false
				, Recommended = false
				, Disabled = false
			}; 
			public RuleSet() {
			}

			/// <summary>
			/// Выполняет действие переданное в качестве параметра над всеми правилами в перечне
			/// </summary>
			/// <param name="action"></param>
			public void ForEach(System.Action<ViewModel.FieldState> action) {
				if (action == null)
					return;
				action(Ref);
				action(Time);
				action(SeverityText);
				action(Text);
				action(Details);
				action(Debug);
				action(HasProfilingData);
			}

			/// <summary>
			/// Переводит все поля в режим только для чтения, делая отображение только для чтения
			/// </summary>
			public void ReadOnly() => ForEach(a => a.ReadOnly = true);

			/// <summary>
			/// Переводит все рекомендуемые поля в обязательные для заполнения
			/// </summary>
			public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
		}
	}
}
