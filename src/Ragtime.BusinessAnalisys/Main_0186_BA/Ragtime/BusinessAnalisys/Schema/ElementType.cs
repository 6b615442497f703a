/*
 * Lists the kinds of schema element as an enum carrying Ragtime metadata attributes; None = 0 is
 * the value an unassigned ElementType field holds by default.
 */
using System.Threading.Tasks;

namespace Main_0186_BA.Ragtime.BusinessAnalisys.Schema
{
    [global::Ragtime.Metadata.Metadata("H4sIAAAAAAAACnWTy0rDQBSGXyVkpYv0YlKNkEZMrCCoiFb3Yxw1mEtpEi87DaigC1Hcqogv0IrV0mL6CmeexFfwNNWmlXEVhpnvO/+cM/nq9rS5Y9cRDmk9sH2vLBZzBVGgnuXv2N5eWYzCXUkV53St4kWuri3t6KpszMyYiiopimlKSmW+JKmyYkhyYVqeXTBKhqmUtDwe1FaJS4Masai+TvZC26U5IwpsjwbBvEccOzgJchvWPnWJls+OppRecahLvbB6UqODTV3btAWT1MI0JDxAwmJosAtosxtRyA/yrVB3m9aF/vmyuOp7VMyQCfiEFosnRWGLOBHuF/jYb8S1um/hZ8QAt9CGj1RzJkGPnWKGi/6CnQ2lRb60SoKDUdMj9BA8zS7wg0/x8Y1omxPnCRJ4+yeHzBctkJCs093xKE12BS3osFhAXQPv98mu2flQpfBVJnGcUc8du8bmJPA6BEt8sHKIgx0ln5FqYskY29sa0tN8etHxj/40AcEEOsIENiDGZrSgCx1oZINW+aY1Ug9ty66R8TQv7BLHgipsRLuvRVmCyi62ponFfoYG7azALL/AMhl7gHCf0gm89+NlL2bwDvPp//UN33//J48DAAA=", false)]
    [global::Ragtime.Metadata.MetadataLocation(
        "Ragtime.BusinessAnalisys",
        "Ragtime.BusinessAnalisys.Schema.ElementType",
        "Ragtime.BusinessAnalisys.Schema.ElementType", null
    )]
    [global::Ragtime.Metadata.MetadataItem(typeof(ElementType), "83b77c48-44cc-4ea5-834b-30639db5bc45", "")]
    public enum ElementType
    {
        None = 0,

        BusinessProcess = 1,

        /// <summary>
        /// Task here is an enum member, reached as ElementType.Task; a bare Task used as a type in
        /// this file still names System.Threading.Tasks.Task from the using directive.
        /// </summary>
        Task = 2,

        SubProcess = 3,

        DataRef = 4,

        Call = 5,

        Event = 6,

        /// <summary>
        /// No member has the value 7, so a stored 7 casts to an unnamed ElementType, and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        Flow = 8,

        Participant = 9,

        Lane = 10,
    }
}
