using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys.Schema
{
    [GeneratedCode("Ragtime", "0")]
    [MetadataAttribute("H4sIAAAAAAAACnu/e7+NfUVujkJZalFxZn6erZKhnoGSQmpecn5KZl66rVJpSZquhZK9nY1rXmmunY1nip2xi4WjpamFs66poYWlrom5oYmuk5Gjoa6bq4mJm5uJiaOxs7mNPlChjV9ibmpxQWJyql1QYnpJZm6qnlNpcWZeanGxY15iTmZxZbFecHJGam6ijT5CKViXnV9+SWIJ0D0QGTub0EwF58QCkIit0oW5F/ZdbLqw4WLbhR0X+5UU9CGO803NTUotUgCpt1Xyy89LVUJo0biw98LWi02aSgphiTmlQHmgH7FpcyrIzUPSBuFCtRiCteiDwwEACqC0iTcBAAA=", true)]
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Schema.Notation", "Ragtime.BusinessAnalisys.Schema.Notation", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Schema\\Notation.metadata")]
    [MetadataItem(typeof(Notation), "3d8a958c-5189-4714-b2a1-fe44ff44a3c7", "")]
    public enum Notation
    {
        None,
        Bpmn,
    }
}
