#pragma warning disable


namespace Ragtime.Mailing
{
	using System.CodeDom.Compiler;
	using Ragtime;
	[GeneratedCodeAttribute("Ragtime","0")]
	[Ragtime.Metadata.MetadataLocationAttribute("Ragtime.Mailing","Ragtime.Mailing.SubscriptionState","Ragtime.Mailing.SubscriptionState","C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime.Mailing\\Src\\SubscriptionState.metadata")]
	[Metadata.MetadataAttribute("H4sIAAAAAAAACm3QzUrDQBAH8FdZ9p4maaSmkE1JmxR6qAcL3jfpWhfyUfIhHls9eBG8CyK+QQ8VQqPtK8w+ia/gJlYRyWUYdobff3c/q4M1uIlCdM3SjCcxwXpHw4jFQTLn8YLgIr9UTDywLS8uIjSZE9wzHUMzRp6iaVpfOXF0QzGHfVcZj3vG0NG6p65jYnRGI5YtacAIPqeLnEesM6U8lOb3jOBZ4WdBype5jJ3lNGfYttwksOEV9mItbmV9hA8o4Q3BAfawlbUUa9hBaan1YnOlKYt8lh7JSXzFUp5jNKINSzA8wQZ2SDqb2hQrCZVQIXm6hXfZyoDjYNNErjC6oGEhMfkNakuGF1M/ZH8jXqRZiTtxXxPi4RfQ2wGXZ/+F5583tjHdhlFrx/4CogTPAK8BAAA=",true)]
	[Ragtime.Metadata.MetadataItemAttribute(typeof(SubscriptionState),"68a303ce-0009-4a13-8b9d-ff63ba027da8","")]
	public enum SubscriptionState
	{
		Inherit = 0,
		Enable = 1,
		Disable = 2
	}
}
