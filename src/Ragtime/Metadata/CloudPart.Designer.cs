using System;
using System.Linq.Expressions;
using System.ComponentModel;

#nullable enable
#pragma warning disable 0169,0219,1591

using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
    public partial class CloudPart
    {
        public partial class Designer : Ragtime.Metadata.Design.DesignerBase
        {
            
            public Designer() : this(null)
            {
            }

            public Designer(string caption)
            {
                _Caption = caption;
            }

            protected override Design.Icon GetIcon() => new Design.Icon(
                ΞIconId,
                () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABXUlEQVR4XqXTMU/CQBQH8H+PTmXpJ6AwSxMmnEkYu6AbEzIwSS2TLKLB1ODUbmpYjAKJJGqadCzBj+AHEPAjuEBYRO+Rkhg4CMFf0qW5e+/du3cSlkwmkx9s9g4goyjKFzgGgeppFYZhCL9Op5MC0OeJ4uCEFdDCl+dXLDs4zIFks1lYlkUVZBh2EAQBXNdVqRIGsmMQTpWxPTrWynEY/on9aV6Kf31wvu8jIkewDTncPG9Is9lUPc8D0XUd+Xwe0WgUsZiG2fdsYwXnvV5PHXwM8PjQorNC0+Jot9owTRPd7hMYkyDCePaL4XBoOY5Dg0IZQYpHRdTrl7i9uaPhwXQ6XVvBiW3bKB+XkU7vYxkFpP/2lS3si7Rm8oRTSM2ltSS5l0TjugF5kWX0OUIinoDIeDxGiIKs3MJ9qVQq1Gpn4UKxSqUC7i18iTDLJogUXqEDoIDNaHNu8YwXfgFH+ooyf+j43QAAAABJRU5ErkJggg==")
            );
            protected override string GetCaption() => Name?.ToString() ?? "CloudPart";
            
            private static System.Guid ΞIconId = System.Guid.Parse("014be24e-0b67-4448-94e6-5434a4bac70f");
            /// <summary>
            /// Имя
            /// </summary>            
            [Browsable(true)]
            [Description("Имя")]
            public string? Name {get; set;}            

            /// <summary>
            /// Заголовок
            /// </summary>            
            [Browsable(true)]
            [Description("Заголовок")]
            public string? Caption {get; set;}            

            /// <summary>
            /// Иконка
            /// </summary>            
            [Browsable(true)]
            [Description("Иконка")]
            public string? Icon {get; set;}            

            /// <summary>
            /// Тип сущности
            /// </summary>            
            [Browsable(true)]
            [Description("Тип сущности")]
            public string? Type {get; set;}            

            override public bool LoadElement(IXmlElement value, IXmlElement e)
            {
				if (e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}
				else if (e.Name == "Caption")
				{
					Caption = e.Value;
					return true;
				}
				else if (e.Name == "Icon")
				{
					Icon = e.Value;
					return true;
				}
				else if (e.Name == "Type")
				{
					Type = e.Value;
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
				
                if (name == "Caption")
				{
					if (path != null)
						throw new ArgumentException("Bad name: {0}", name);
					Caption = value;
				    return true;
				}
				
                if (name == "Icon")
				{
					if (path != null)
						throw new ArgumentException("Bad name: {0}", name);
					Icon = value;
				    return true;
				}
				
                if (name == "Type")
				{
					if (path != null)
						throw new ArgumentException("Bad name: {0}", name);
					Type = value;
				    return true;
				}
				

				return false;
            }
        }
    }
    
}
#nullable restore
