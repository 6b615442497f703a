/*
 * Registers a reference-object guard for AttachmentType by passing fixed strings and a fixed Guid
 * to the RefObjectGuard base constructor.
 */
namespace Ragtime.RefObject
{
    using System;

    public class AttachmentTypeGuard : RefObjectGuard
    {
        public AttachmentTypeGuard() : base("AttachmentType", "Общее", "Виды прикрепленных файлов", new Guid("24FA4A0F-3935-4BDE-BC6A-7938DD5391D8")) { }
    }
}
