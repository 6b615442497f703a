using System.CodeDom.Compiler;
using Ragtime.EditLock;
using Ragtime.Metadata;

namespace Ragtime.EditLock
{
	[GeneratedCode("Ragtime", "0")]
	[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACm3PwUrDQBAA0F9Z5p6mSVOJsElJagRBLSh4X5O1hDaJNBvxaPTiQfDoWfyBKASKxeQXZr/EX3ATUCj2srvD7LyZ+d60dHKbLMkNX+VxljpgDIZAeBpmUZzOHSjElWbDxKVBWiTkKHLA972RaQeBZo1tS7O84UjbHxueZhne3uHUD0x76gE5ZQnPr1nIHThjcxEnfBBEsTjOwgW4tMu654KJIqd6H9CDLHTxFRtZynt1PuMXrrEm+I4bbPAT1/JO3R/di+rd536iE55c8lXfzYHZAojKOIBvssQWa/molAbIBVsWKq8W03eUdTPx6Lf0Bat/PastxtjNzAoRMbENtYoo5RORD/1alfJqZVd/ltlbeoe5P4PIp6+MAQAA", true)]
	[MetadataItem(typeof(Status), "bba328ee-4584-4a03-951a-41a6fcbe28ca")]
	[MetadataLocation("Ragtime", "Ragtime.EditLock.Status", "Ragtime.EditLock.Status", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\EditLock\Status.metadata")]
	public enum Status
	{
		Ok,
		Locked,
		Outdated
	}
}
