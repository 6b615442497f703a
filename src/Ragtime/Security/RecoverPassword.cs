using System;
using System.Linq;
using Ragtime.DataService;
using Ragtime.Mail;

namespace Ragtime.Security
{
	/// <summary>
	/// Модель для восстановления пароля.
	/// </summary>
	internal class RecoverPassword
	{
		private const int TokenExpireDays = 1; // В течение этого количества дней проверочный код остается действительным

		private RecoverPassword()
		{
		}


		/// <summary>
		/// Получить запись восстановления пароля по логину пользователя или по адресу эл. почты.
		/// </summary>
		/// <param name="userId">Логин пользователя или адрес эл. почты.</param>
		public static RecoverPassword FromUserId(string userId)
		{
			var rp = new RecoverPassword() { User = User.TryGet(userId) };
			// Быть может, это адрес эл. почты?
			if (rp.User == null)
				rp.User = User.Records().FirstOrDefault(_ => _.Email.ToLower() == userId.ToLower());
			if (rp.User == null)
				throw new ApplicationError("Пользователь с таким именем или адресом электронной почты не существует: " + userId);
			if (rp.User.Collective)
				throw new ApplicationError("'" + rp.User.Name + "' - это коллективная учетная запись. Для такой учетной записи не работают восстановление пароля и приглашение в систему.");
			return rp;
		}

		/// <summary>
		/// Получить запись восстановления пароля по проверочному коду.
		/// </summary>
		/// <param name="token">Проверочный код.</param>
		public static RecoverPassword FromToken(string token)
		{
			var rp = new RecoverPassword() { User = token.IsNullOrEmpty() ? null : User.Records().Where(_ => _.RecoverPasswordToken == token).FirstOrDefault() };
			if (rp.User == null || rp.User.RecoverPasswordTokenExpireDate <= DateTime.UtcNow)
				throw new ApplicationError("Ссылка, по которой Вы пытаетесь сменить пароль, устарела");
			return rp;
		}


		/// <summary>
		/// Пользователь, для которого выполняется восстановление пароля.
		/// </summary>
		public User User { get; private set; }

		/// <summary>
		/// Инициировать процесс восстановления пароля. Метод генерирует проверочный код и отправляет его на указанный адрес.
		/// </summary>
		public async System.Threading.Tasks.Task Initiate(bool newUser = false)
		{
			var config = Application.Config.Get();
			var siteName = config.Title; // Заголовок сайта
			var url = Ragtime.DataService.Context.Current?.Url;
			if (url == null)
				throw new OperationError("E6C3FE83B9A3", "No current context");
			if (siteName.IsNullOrWhiteSpace())
				siteName = url.Authority; // Имя хоста в качестве заголовка сайта
			var siteAddress = url.Scheme + "://" + url.Authority;
																  // Проверки
			if (User.Email.IsNullOrWhiteSpace())
				throw new ApplicationError("Адрес электронной почты у пользователя " + User.Name + " не задан, поэтому восстановление пароля невозможно.");
			Mail.Config.Get().CheckCanSendMail();
			// Генерирование проверочного кода
			User.RecoverPasswordToken = Guid.NewGuid().ToString().Replace("-", "");
			if (!newUser)
				User.RecoverPasswordTokenExpireDate = DateTimeOffset.UtcNow.AddDays(TokenExpireDays);
			else User.RecoverPasswordTokenExpireDate = DateTimeOffset.MaxValue;
			User.AddLog(Log.RecoverPassword(User));
			User.Write();
			// Письмо
			var message = new Message();
			message.ToEmail = User.Email;
			message.IsBodyHtml = true;
			if (!newUser)
			{
				message.Subject = siteName + ": восстановление пароля";
				message.Body = string.Format(@"
<p>{0}!</p>

<p>
Вы получили это письмо потому, что Вы (или кто-то другой) запросил восстановление Вашего пароля на сайте '{1}'.<br/>
Если это были не Вы, то просто игнорируйте это письмо.<br/>
Если же это были Вы, то пройдите по этой <a href='{2}'>ссылке</a>. <br/>
Эта ссылка будет действовать {3} день(дней).
</p>
", User.GetAppeal(), siteName, GetLink(siteAddress, User.RecoverPasswordToken), TokenExpireDays);
			}
			else
			{
				message.Subject = "Добро пожаловать на сайт '" + siteName + "'";
				message.Body = @"
<p>
Здравствуйте, " + User.Name + @"!<br/>
Добро пожаловать на сайт '" + siteName + @"'!
</p>

<p>
Это письмо - приглашение начать работу на сайте '" + siteName + @"'. <br/>
Ваше имя пользователя: " + User.Name + @"<br/>
Для того, чтобы установить свой пароль, пройдите по этой <a href='" + GetLink(siteAddress, User.RecoverPasswordToken) + @"'>ссылке</a>.
</p>
";
			}
			message.Body += @"
<p>Хорошего Вам дня.</p>

<p>
С уважением,<br/>
робот на сайте '" + siteName + @"'
</p>
";
			// Отправка
			await message.Send();
		}

		/// <summary>
		/// Завершить процесс смены пароля, задав и установив новый пароль.
		/// </summary>
		/// <param name="password">Новый пароль.</param>
		public void Complete(string password)
		{
			User.SetPassword(password);
			User.RecoverPasswordToken = null; // Инвалидация текущего проверочного кода
			User.AddLog(Log.ChangePassword(User));
			User.Write();
		}

		// Получить ссылку для восстановления пароля
		private string GetLink(string siteAddress, string token) => siteAddress + "/#ChangePassword?token=" + token;
	}
}
