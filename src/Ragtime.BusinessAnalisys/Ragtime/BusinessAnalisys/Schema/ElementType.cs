using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys.Schema
{
    [GeneratedCode("Ragtime", "0")]
    [MetadataAttribute("H4sIAAAAAAAACnWTy0rDQBSGXyVkpYv0YlKNkEZMrCCoiFb3Yxw1mEtpEi87DaigC1Hcqogv0IrV0mL6CmeexFfwNNWmlXEVhpnvO/+cM/nq9rS5Y9cRDmk9sH2vLBZzBVGgnuXv2N5eWYzCXUkV53St4kWuri3t6KpszMyYiiopimlKSmW+JKmyYkhyYVqeXTBKhqmUtDwe1FaJS4Masai+TvZC26U5IwpsjwbBvEccOzgJchvWPnWJls+OppRecahLvbB6UqODTV3btAWT1MI0JDxAwmJosAtosxtRyA/yrVB3m9aF/vmyuOp7VMyQCfiEFosnRWGLOBHuF/jYb8S1um/hZ8QAt9CGj1RzJkGPnWKGi/6CnQ2lRb60SoKDUdMj9BA8zS7wg0/x8Y1omxPnCRJ4+yeHzBctkJCs093xKE12BS3osFhAXQPv98mu2flQpfBVJnGcUc8du8bmJPA6BEt8sHKIgx0ln5FqYskY29sa0tN8etHxj/40AcEEOsIENiDGZrSgCx1oZINW+aY1Ug9ty66R8TQv7BLHgipsRLuvRVmCyi62ponFfoYG7azALL/AMhl7gHCf0gm89+NlL2bwDvPp//UN33//J48DAAA=", true)]
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Schema.ElementType", "Ragtime.BusinessAnalisys.Schema.ElementType", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Schema\\ElementType.metadata")]
    [MetadataItem(typeof(ElementType), "83b77c48-44cc-4ea5-834b-30639db5bc45", "")]
    public enum ElementType
    {
        None,
        BusinessProcess,
        Task,
        SubProcess,
        DataRef,
        Call,
        Event,
        Flow = 8,
        Participant,
        Lane,
        /// <summary>
        /// The names below are not values of their own (the metadata knows only the ones above):
        /// they name operations by what the user does with them. A user task is broken down by the
        /// user in a diagram of its own: a sub-process.
        /// </summary>
        UserTask = SubProcess,
        /// <summary>
        /// A call of another business process.
        /// </summary>
        UserCallTask = Call,
        /// <summary>
        /// An operation that is not broken down further: a plain task.
        /// </summary>
        Atomic = Task,
    }
}
