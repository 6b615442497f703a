using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Security;
using Ragtime.Client;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.ViewModel;
using System.CodeDom.Compiler;

#pragma warning disable

namespace Ragtime.RefObject
{
	[MetadataLocation("Ragtime", "Ragtime.RefObject.NumeratorMacros","Ragtime.RefObject.NumeratorMacros", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\RefObject\Numerator\NumeratorMacros.metadata")]
	[MetadataItem(typeof(NumeratorMacros), "6a13a0bd-3de2-4a1d-b7e9-e2ec7c466eab", "")]
	[Table("NumeratorMacros", IsColumnAttributeRequired = true)]
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACn1QS04CURC8SqdXuhj+GTSZgczPxIWY4Gf/HB44Zj5k5mF0B8Q9FzCcYWIkEFC5Qr+TeAWfg5K4cVPpVFdXVfpzszXaD1EI9zzNgiQ2sVqqIPDYT3pBPDBxJPraEbZbhssEc0KWZXDaM1G3qnWrYrta3fVqWsOquprd9I41r+Y5Taeh655lI3RYxLMh87mJXTYQQcRLXd4/v7njvthtTeyMIp4ykaRnzE+TDOHCv+URu973wZZxEvCw96tXiHD5OFRzJlJVEuEqKDlsKAo9PVNOazmmDzmBA3qljZyBnMjpN0VrkE9qM6Y3yuWUVgX5oi7e1TwDWoFicloqXNCS8kOE8t/8n6B/K8xpq+wmO1taFB7l/QNbX1qVN0t1AQAA", true)]
	public class NumeratorMacros
	{  
		[UiAttribute]
		public static NumeratorMacros[] GetNumeratorMacrosList( Guid refObjectTypeId )
		{
			var refObjectType = Cataloque.GetItem<Ragtime.Metadata.RefObject>(refObjectTypeId, true);
			var ret = new List<NumeratorMacros>(refObjectType.Fields.Where(a => !a.Ui.HiddenInForm)
				.Select(a => new NumeratorMacros() { Name = $"{{{a.Name}}}", Caption = a.Ui.Caption }));
			ret.Add(new NumeratorMacros() { Name = "{number}", Caption = "Порядковый номер" });

			var type = Type.GetType(refObjectType.FullName);
			if(type != null)
			{
				foreach(var member in type.GetMembers())
				{
					if(member.MemberType == System.Reflection.MemberTypes.Method)
					{
						var attribute = member.CustomAttributes.FirstOrDefault(a => a.AttributeType == typeof(NumeratorAttribute));
						if(attribute != null)
						{
							var args = Utils.Join(((System.Reflection.MethodInfo)member).GetParameters().Select(a => a.Name), ",");
							ret.Add(new NumeratorMacros() { Name = $"{{{member.Name}({args})}}", Caption = $"Функция:" + attribute.NamedArguments.Where(a => a.MemberName == "Caption").Select(a => a.TypedValue.Value as string).FirstOrDefault() });
						}
					}
				}
			}

			ret.Add(new NumeratorMacros() { Name = "{GetYear(date)}", Caption = "Функция: Возвращает год заданной даты" });
			ret.Add(new NumeratorMacros() { Name = "{GetMonth(date)}", Caption = "Функция: Возвращает месяц заданной даты" });
			ret.Add(new NumeratorMacros() { Name = "{GetDay(date)}", Caption = "Функция: Возвращает день заданной даты" });
			ret.Add(new NumeratorMacros() { Name = "{GetWeekOfYear(date)}", Caption = "Функция: Возвращает номер недели в году заданной даты" });
			ret.Add(new NumeratorMacros() { Name = "{GetFirstSymbols(value, count)}", Caption = "Функция: Возвращает первые count символов строки value" });
			ret.Add(new NumeratorMacros() { Name = "{GetLastSymbols(value, count)}", Caption = "Функция: Возвращает последние count символов строки value" });
			return ret.ToArray();
		}

		
		#region Metadata
		
		public static DataClass Metadata { get { return Cataloque.GetItem<DataClass>(typeof(NumeratorMacros), true); } }
		public DataClass GetMetadata() { return Metadata; }

		#endregion
		
		#region Properties
		
		string ΞName;
		[Column("Name", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name="Name", DataType=DataType.NVarChar, Length=30, Null=true)]
		public string Name
		{
			get { return ΞName; }
			set { ΞName = value; }
		}
		public static Field NameMetadata { get { return Metadata.Fields.Get("Name"); } }
		
		string ΞCaption;
		[Column("Caption", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name="Caption", DataType=DataType.NVarChar, Length=30, Null=true)]
		public string Caption
		{
			get { return ΞCaption; }
			set { ΞCaption = value; }
		}
		public static Field CaptionMetadata { get { return Metadata.Fields.Get("Caption"); } }

		#endregion


		#region RuleSet
		[GeneratedCode("Ragtime", "0")]
		public class RuleSet : IRuleSet
		{
			public FieldState Name = new FieldState() { 
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			
			public FieldState Caption = new FieldState() { 
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			

			public void ForEach(Action<FieldState> action)
            {
				if(action == null)
					return;
				
				action(Name);
				action(Caption);
			}

			public void ReadOnly() { ForEach(a => a.ReadOnly = true); }
			public void TurnRecommendedIntoRequired() { ForEach(a => { if(a.Recommended == true) a.Required = true; }); }
		}
		#endregion
	}
}
