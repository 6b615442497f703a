using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys
{
    [GeneratedCode("Ragtime", "0")]
    [MetadataAttribute("H4sIAAAAAAAACm2PzUrDQBRGX2W4+/THMU2FJKWJDbioC//2YzuGgWQSO4napd0JfQfRJ6hiQAxNXuHmSXwFp62IguvvnsO5n2VtD+7iiNzwmRKJdKDb6gDhcpJMhQwdyLMrow8D1x7JPCZHUwc6/sjq++ah0TMtauwfBNTwqB8YQ49avT1qWnoGcsxirlI24Q6csDATMW95uRKSKzWULBJqrnZHDgRRcns2Tzm49rkgPkuzbQg+4zvWBGusmgVW+IErIO1dyJjHl3z2zZ/y61wHc/jFPmroHkss8E2jr7jSigLLZonrzdIsmiWQCxblmtf//qcd61QW/rE+aVeFL82Ddq11XfHj6G4d7Y3E/QKSM8e/VAEAAA==", true)]
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.FlowType", "Ragtime.BusinessAnalisys.FlowType", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Flow\\FlowType.metadata")]
    [MetadataItem(typeof(FlowType), "0ce78c5d-6573-49f3-b3cf-ab3762357e78", "")]
    public enum FlowType
    {
        Sequence,
        Message,
    }
}
