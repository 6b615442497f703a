using System;
using System.Linq.Expressions;
using System.ComponentModel;

#nullable enable
#pragma warning disable 0169,0219,1591

using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
    public partial class Chart
    {
        public partial class Designer : Ragtime.Metadata.Design.DesignerBase
        {
            
            public Designer() : this(null)
            {
            }

            private FieldNames.Designer Ξ_Fields = new FieldNames.Designer("Fields");

            public Designer(string caption)
            {
                _Caption = caption;
                _Children.Add(Ξ_Fields);
            }

            /// <summary>
            /// Имя
            /// </summary>            
            [Browsable(true)]
            [Description("Имя")]
            public string? Name {get; set;}            

            /// <summary>
            /// Тип диаграммы
            /// </summary>            
            [Browsable(true)]
            [Description("Тип диаграммы")]
            public ChartType Type {get; set;}             

            /// <summary>
            /// Заголовок
            /// </summary>            
            [Browsable(true)]
            [Description("Заголовок")]
            public string? Title {get; set;}            

            /// <summary>
            /// Функция агрегации
            /// </summary>            
            [Browsable(true)]
            [Description("Функция агрегации")]
            public AggFunction AggFunction {get; set;}             

            override public bool LoadElement(IXmlElement value, IXmlElement e)
            {
				if (e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}
				else if (e.Name == "Type")
				{
					Type = Ragtime.Metadata.Parser<Chart.Builder>.ParseEnum<ChartType>(e.Value);
					return true;
				}
				else if (e.Name == "Title")
				{
					Title = e.Value;
					return true;
				}
				else if (e.Name == "Fields")
				{
					Ξ_Fields.Load(e);
					return true;
				}
				else if (e.Name == "AggFunction")
				{
					AggFunction = Ragtime.Metadata.Parser<Chart.Builder>.ParseEnum<AggFunction>(e.Value);
					return true;
				}
				else
					return false;
            }

            override public bool LoadAttribute(string? name, string? value)
            {
                string path = null;

                int pos = name != null ? name.IndexOf('.') : -1;
                if (pos >= 0)
                {
                    path = name.Substring(pos + 1);
                    name = name.Substring(0, pos);
                }
                else
                    path = null;

                if (name == null)
                    throw new ArgumentException("name");

				if (name == "Name")
				{
					if (path != null)
						throw new ArgumentException("Bad name: {0}", name);
					Name = value;
				    return true;
				}
				
                if (name == "Type")
				{
					if (path != null)
						throw new ArgumentException("Bad name: {0}", name);
					Type = Ragtime.Metadata.Parser<Chart.Builder>.ParseEnum<ChartType>(value);
				    return true;
				}
				
                if (name == "Title")
				{
					if (path != null)
						throw new ArgumentException("Bad name: {0}", name);
					Title = value;
				    return true;
				}
				
                if (name == "Fields")
				{
					Ξ_Fields.LoadAttribute(path, value);
				    return true;
				}
				
                if (name == "AggFunction")
				{
					if (path != null)
						throw new ArgumentException("Bad name: {0}", name);
					AggFunction = Ragtime.Metadata.Parser<Chart.Builder>.ParseEnum<AggFunction>(value);
				    return true;
				}
				

				return false;
            }
        }
    }
    
}
#nullable restore
