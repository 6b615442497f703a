/*
 * Builds audit log entries for user security events. Each factory method takes a User and returns
 * a new Ragtime.Log whose Op is one of the constants below, typed by User.Metadata.Id, pointing at
 * the user's Ref and Presentation, and kept for Lifetime.Months. The methods only construct the
 * entry and none of them writes it.
 */
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Security;

namespace Ragtime.Security
{
	public static class Log
	{
		/// <summary>
		/// Each constant is the Op of exactly one factory below, so editing one changes the Op of
		/// entries created from then on.
		/// </summary>
		public const string OpLoginFailed = "Безопасность: Неудачная попытка входа";
		public const string OpRecoverPassword = "Безопасность: Запрос создания/восстановления пароля";
		public const string OpChangePassword = "Безопасность: Изменение пароля";
		public const string OpNewRoles = "Безопасность: Изменение списока ролей";			
		
		/// <summary>
		/// user must not be null, because its Ref and Presentation are read without a check.
		/// </summary>
		public static Ragtime.Log LoginFailed(User user)
		{
			return new Ragtime.Log
			{
				Op = OpLoginFailed,
				Description = "Неудачная попытка входа в систему",
				LongDescription = "Неудачная попытка входа в систему",
				TypeRef = User.Metadata.Id,
				ObjectRef = user.Ref,
				ObjectPresentation = user.Presentation,
				TimeToLive = Ragtime.Log.Lifetime.Months
			};
		}

		/// <summary>
		/// LongDescription appends user.Name, so a null Name leaves only the text before it.
		/// </summary>
		public static Ragtime.Log RecoverPassword(User user)
		{
			return new Ragtime.Log
			{
				Op = OpRecoverPassword,
				Description = "Запрос создания/восстановления пароля",
				LongDescription = "Запрошено создаение/восстановление пароля для пользователя " + user.Name,
				TypeRef = User.Metadata.Id,
				ObjectRef = user.Ref,
				ObjectPresentation = user.Presentation,
				TimeToLive = Ragtime.Log.Lifetime.Months
			};
		}

		public static Ragtime.Log NewRoles(User user)
		{
			return new Ragtime.Log
			{
				Op = OpNewRoles,
				Description = "Изменен список ролей",
				LongDescription = "Изменен список ролей для пользователя " + user.Name,
				TypeRef = User.Metadata.Id,
				ObjectRef = user.Ref,
				ObjectPresentation = user.Presentation,
				TimeToLive = Ragtime.Log.Lifetime.Months
			};
		}

		public static Ragtime.Log ChangePassword(User user)
		{
			return new Ragtime.Log
			{
				Op = OpChangePassword,
				Description = "Пароль изменен",
				LongDescription = "Пароль изменен",
				TypeRef = User.Metadata.Id,
				ObjectRef = user.Ref,
				ObjectPresentation = user.Presentation,
				TimeToLive = Ragtime.Log.Lifetime.Months
			};
		}
	}
}
