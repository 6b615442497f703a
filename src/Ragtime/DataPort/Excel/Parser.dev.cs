/*
 * Decodes a binary change stream into callbacks. The stream opens with a schema version and a run
 * of field declarations, each turned into a Field that reads and converts one value. After that,
 * commands up to Eof report added rows, duplicates, deletions and retained rows through the On
 * delegates, any of which may be null. Reader keeps one command of lookahead, so loops can peek at
 * the next command and leave it pending. Add records refer to fields by their position in
 * declaration order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Ragtime.DataPort.Excel
{
	public class Parser
	{
		public int	SchemaVersion	{ get; private set; }

		/// <summary>
		/// Declared fields in stream order; each index equals Field.N.
		/// </summary>
		List<Field>	_Fields	= new List<Field>();
		public Action<Field>			OnField;	
		public Action<Guid, object[]>	OnAdd;
		public Action<Guid, int>		OnDup;
		public Action<Dictionary<Guid, int>>	OnDelete;
		public Action<Dictionary<Guid, int>>	OnRetain;

		public class Field
		{
			public readonly int		N;
			public readonly string	Name;
			public readonly string	TypeName;
			public readonly Metadata.Format Format;

			public Field(int n, string name, string typeName, Metadata.Format format)
			{
				N			= n;
				Name		= name;
				TypeName	= typeName;
				Format		= format;
				Fetch		= GetFetcher(TypeName);
				Transform	= GetTransformer(typeName, format);
			}

			/// <summary>
			/// Fetch reads the raw value, then Transform converts it by format.
			/// </summary>
			readonly Func<Parser.Reader, object>	Fetch;
			readonly Func<Object, Object>			Transform;

			public object Read(Reader reader) => Transform(Fetch(reader));

			/// <summary>
			/// Caches shared by all parsers: fetchers keyed by type name, transformers by type name
			/// and format.
			/// </summary>
			static Dictionary<string, Func<Parser.Reader, object>>	_Fetchers	= new Dictionary<string, Func<Reader, object>>();
			static Dictionary<string, Func<Object, Object>>			_Transformers	= new Dictionary<string, Func<object, object>>();
			static Func<Parser.Reader, object> GetFetcher(string typeName)
			{
				if(!_Fetchers.TryGetValue(typeName, out var fetch))
				{
					switch(typeName)
					{
					case "System.Boolean":		fetch = r=>              r.ReadBoolean(); break;
					case "System.Byte":			fetch = r=>              r.ReadByte   (); break;
					case "System.Char":			fetch = r=>              r.ReadChar   (); break;
					case "System.DateTime":		fetch = r=> (object)r._ReadDateTime           (); break;
					case "System.DateTimeOffset":	fetch = r=> (object)r._ReadDateTimeOffset      (); break;
					// A TimeSpan is returned as its raw Int64, not as a TimeSpan.
					case "System.TimeSpan":		fetch = r=>              r.ReadInt64  (); break;
					case "System.Decimal":		fetch = r=>              r.ReadDecimal(); break;
					case "System.Double":		fetch = r=>              r.ReadDouble (); break;
					// An all-zero Guid becomes null; any other is returned as its string form.
					case "System.Guid":			fetch = r=> (object)r._ReadGuid()?.ToString            (); break;
					case "System.Int16":		fetch = r=>              r.ReadInt16  (); break;
					case "System.Int32":		fetch = r=>              r.ReadInt32  (); break;
					case "System.Int64":		fetch = r=>              r.ReadInt64  (); break;
					case "System.SByte":		fetch = r=>              r.ReadSByte  (); break;
					case "System.Single":		fetch = r=>              r.ReadSingle (); break;
					case "$HREF":
					case "System.String":		fetch = r=> (object)r.ReadString           (); break;
					case "System.UInt16":		fetch = r=>              r.ReadUInt16 (); break;
					case "System.UInt32":		fetch = r=>              r.ReadUInt32 (); break;
					case "System.UInt64":		fetch = r=>              r.ReadUInt64 (); break;
					default:
						throw new Exception("Bad type: " + typeName);
					}
					_Fetchers[typeName]	= fetch;
				}
				return fetch;
			}

			static Func<Object, Object> GetTransformer(string typeName, Metadata.Format format)
			{
				var key = $"{typeName}/{format}";
				if(!_Transformers.TryGetValue(key, out var transform))
				{
					// Time formats turn a millisecond count into a fraction of a day, e.g.
					// 43200000 / 86400000 = 0.5.
					if(Metadata.Formats.IsTime(format))
						transform = value => Convert.ToDouble(value) / TimeSpan.FromDays(1).TotalMilliseconds;
					else
						transform = value => value;
					_Transformers[key]	= transform;
				}
				return transform;
			}
		}

		public class Reader : System.IO.BinaryReader
		{
			/// <summary>
			/// leaveOpen keeps the caller's stream open when Parse disposes the reader.
			/// </summary>
			public Reader(System.IO.Stream stream) : base(stream, Encoding.UTF8, leaveOpen:true)
			{
			}

			/// <summary>
			/// Reads a 7-bit encoded Int32, so values are not limited to the Int16 range, and -1
			/// can be sent.
			/// </summary>
			public int		ReadShort()
			{
				return this.Read7BitEncodedInt();
			}

			public Guid		ReadGuid()
			{
				return new Guid(ReadBytes(16));
			}

			public Object	_ReadGuid()
			{
				var guid = ReadGuid();
				if(guid==Guid.Empty)
					return null;
				return guid;
			}

			/// <summary>
			/// Holds a command read by PeekCommand until ReadCommand consumes it.
			/// </summary>
			Command?	_PendingCommand;
			public Command	PeekCommand()
			{
				if(!_PendingCommand.HasValue)
					_PendingCommand	= ReadCommand();
				return _PendingCommand.Value;
			}

			public Command	ReadCommand()
			{
				Command command;
				if(_PendingCommand.HasValue)
				{
					command			= _PendingCommand.Value;
					_PendingCommand	= null;
				}
				else
					command			= (Command)ReadByte();
				return command;
			}

			public DateTime ReadDateTime() => new DateTime(ReadInt64());
			/// <summary>
			/// Years outside 1900 to 9999 are treated as missing and returned as null.
			/// </summary>
			public Object	_ReadDateTime()
			{
				var dt = ReadDateTime();
				var year = dt.Year;
				if(year<1900 || year>9999)
					return null;
				return dt;
			}

			public DateTimeOffset	ReadDateTimeOffset()
			{
				var ticks	= ReadInt64();
				// The offset follows the ticks as a 7-bit encoded count of minutes.
				var minutes = Read7BitEncodedInt();
				return new DateTimeOffset(ticks, TimeSpan.FromMinutes(minutes));
			}

			public Object	_ReadDateTimeOffset()
			{
				var dt = ReadDateTimeOffset();
				var year = dt.Year;
				if(year<1900 || year>9999)
					return null;
				return dt;
			}

			private void ErrorIf(bool condition, string message)
			{
				if(!condition)
					throw new Exception("Bad data: " + message);
			}
		}

		public
		void	Parse(System.IO.Stream stream)
		{
			using(var input = Input = new Reader(stream))
			{
				ReadHeader();
				// Eof is only peeked, never consumed, and ends the loop.
				while(input.PeekCommand()!=Command.Eof)
				{
					var command = input.ReadCommand();
					switch(command)
					{
					case Command.Add:
						ReadAdd();
						break;
					case Command.Dup:
						ReadDup();
						break;
					case Command.Delele:
						ReadDelete();
						break;
					case Command.Retain:
						ReadRetain();
						break;
					default:
						throw new Exception(string.Format("Bad command: {0}", command));
					}
				}
			}
		}

		Reader	Input;

		void ReadHeader()
		{
			SchemaVersion	= Input.ReadShort();

			// Stops at the first non-Field command, which stays pending for the main loop.
			while(Input.PeekCommand()==Command.Field)
				ReadField();

		}

		void ReadField()
		{
			string		name = null;
			string		typeName = null;
			Metadata.Format		format = 0;

			// Consumes the Field command that ReadHeader peeked.
			Input.ReadCommand();
			while(Input.PeekCommand()==Command.Property)
			{
				Input.ReadCommand();

				var property = Input.ReadString();
				switch(property)
				{
				case "Name":
					name = Input.ReadString();
					break;
					case "Type":
					typeName = Input.ReadString();
					break;
				case "Format":
					// Parsed case-insensitively; an unknown name leaves format at 0.
					System.Enum.TryParse(Input.ReadString(), true, out format);
					break;
				default:
					throw new Exception("Bad property: " + property);
				}
			}
			
			// N is the field's position, the index that Add records use.
			var field = new Field(_Fields.Count, name, typeName, format);
			_Fields.Add(field);
			OnField?.Invoke(field);
		}

		void ReadAdd()
		{
			var id		= Input.ReadGuid();
			// Fields absent from the record stay null: with three fields and only 0 and 2 sent,
			// the row is [v0, null, v2].
			var values	= new Object[_Fields.Count];
			while(true)
			{
				var n = Input.ReadShort();
				if(n==-1)
					break;

				values[n] = _Fields[n].Read(Input);
			}
			OnAdd?.Invoke(id, values);
		}

		/// <summary>
		/// A count followed by id and shift pairs, each reported by its own OnDup call.
		/// </summary>
		void ReadDup()
		{
			var c = Input.ReadShort();
			for(var i = 0; i<c; i++)
			{
				var id = Input.ReadGuid();
				var shift	= Input.ReadShort();
				OnDup?.Invoke(id, shift);
			}
		}

		void ReadDelete()
		{
			var c = Input.ReadShort();
			// A count of -1 is reported as an empty OnRetain, and OnDelete is not called.
			if(c==-1){
				OnRetain?.Invoke(new Dictionary<Guid, int>());
				return;
			}

			var dictionary = new Dictionary<Guid,int>();
			for(var i = 0; i<c; i++)
			{
				var id = Input.ReadGuid();
				var shift	= Input.ReadShort();
				// A repeated id keeps the last shift read.
				dictionary[id] = shift;
			}
			OnDelete?.Invoke(dictionary);
		}

		void ReadRetain()
		{
			var c = Input.ReadShort();
			var dictionary = new Dictionary<Guid,int>();
			for(var i = 0; i<c; i++)
			{
				var id = Input.ReadGuid();
				var shift	= Input.ReadShort();
				dictionary[id] = shift;
			}
			OnRetain?.Invoke(dictionary);
		}
	}
}
