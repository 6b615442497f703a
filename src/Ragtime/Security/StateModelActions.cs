/*
 * Defines the actions that permissions are checked against: a general Action with its own Guid and
 * caption, a TransitionAction built from a state-model transition, and four fixed actions (view,
 * create, update, delete) whose Ids come from static Guids. StateModelGuard compares actions by
 * Id, so any instance of a fixed action matches its static ID.
 */
using Ragtime.Metadata;
using System;

namespace Ragtime.Security
{
    public class Action : IAction
    {
        public Action(Guid id, string caption, string description = null)
        {
            Id = id;
            Caption = caption;
            Description = description;
        }

        public Guid Id { get; }

        public string Caption { get; }

        public string Description { get; set; }

        /// <summary>
        /// Always returns a TransitionAction, so a permission check on a transition uses the
        /// transition's own Id as the action Id.
        /// </summary>
        public static Action For(Transition transition)
        {
            return new TransitionAction(transition);
        }
    }

    public class TransitionAction : Action
    {
        /// <summary>
        /// The caption joins the transition caption with its from and to state captions, e.g.
        /// "Approve (Draft -&gt; Done)". The transition, its Ui and both states must be non-null.
        /// </summary>
        public TransitionAction(Metadata.Transition transition)
            : base(transition.Id, transition.Ui.Caption + " (" + transition.FromState.Ui.Caption + " -> " + transition.ToState.Ui.Caption + ")", transition.Ui.Description)
        {
            Tranition = transition;
        }

        public Transition Tranition { get; }
    }

    public class ViewAction : IAction
    {
        public static Guid ID = new Guid("A4D23D1F-7D1A-43C2-8802-82BF7DF1B6B0");
        /// <summary>
        /// Every instance reports the same static ID, and that ID is what Id comparisons match on.
        /// </summary>
        public Guid Id => ID;

        public string Caption => "Просмотреть";

        public string Description => "Просмотр записи, документа, объекта, и т п";
    }

    public class CreateAction : IAction
    {
        public static Guid ID = new Guid("DF146C3E-CA7D-4E5C-94B0-11B0437D18E8");
        public Guid Id => ID;

        public string Caption => "Создать";

        public string Description => "Создание записи, документа, объекта, и т п";
    }

    public class UpdateAction : IAction
    {
        public static Guid ID = new Guid("8B171389-013F-4440-920A-7CF431901CC8");
        public Guid Id => ID;

        public string Caption => "Изменить";

        public string Description => "Изменение записи, документа, объекта, и т п";
    }

    public class DeleteAction : IAction
    {
        public static Guid ID = new Guid("9D82BAC8-20B9-4497-BA0D-86FDFF043CF6");
        public Guid Id => ID;

        public string Caption => "Удалить";

        public string Description => "Удаление записи, документа, объекта, и т п";
    }
}
