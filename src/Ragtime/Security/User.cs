using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Ragtime.Security
{
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Ragtime.Metadata.Metadata("H4sIAAAAAAAACr1WW4vbRhT+K4Oe48s63tCA7GXX9mYNoQm296mUoEijzXRljRmN0nVKYbNpSaEB96HQ0pdeoI8F48Sps2s7f2H0S/oXes7oktqSIU99sKU5M/Ody/fNGf1z8948uBh65CkVAeN+w9grVw1CfZs7zD9rGKF0S58YB02zR90Hj7+gtiRdp2Hs371du9OuHpX2Okd7pXqrVi/drddbpVa7BoNa9U67UzfIp9aQBiPLpg2jZ51JNqTlPrVDweQ4nmwYpwEVRtNsc7upflVrdRO9Un/Dc6am0ZWa49is4KzZl1xYZzTZl+A9SvEeaSBSgXWJhdwLLeHkPcOL5+o5vXwgLPv8hAWAPm5KEVKzsmEyTxgVlrCfjJtdSYfBoe8cc8+BcpmVD1MmuD8OPU/SC3mf8/NwlGDl7eYpIy1rJHW1d+VspEseeqGwvF0L1cIgXRuBXIu4VilMi3DMqOckpXooaEB9aSGcQQbjEdgCKYBeg0BlETu6BLQ30XNAnQL6DYxWaqHmBkmqXu6zZ7Cttr9vkFNWPmGOQ8Er5miQXujRoNx1B5zf5yiagQh925I0Fwr+F4fws1pGk0J3KXpnOJLjhtERgudzxBrvBte1g4zWak4grQJPe9VaPQfaGVrMK0SkpXiqINzt4j/h/o6o/tAMzqNvIK7Vx2Ad2pI9zcAec+6lUD+oa6BuAdStou/VO6LeF8sKswfREALFmEdXB5rMTIyHGQrQn6+Gf8Z8ivrK+/8L9q2jq91+S+h5pd5qYc2jyy3PQP9/JnOuW9zzaEHyGxC/aJJRulktIIAJiV5ELzHZZAihTSHMBYj9VV6fXNKgmK2fYNtS41zjqdtkq16tVvPUW0HwJcc2k8Q8lvSzz1O8PwHrOyzYFA4fFg01SW1BZXqsUhfx7iPmW2K87fh2reA8bsXRtzxZHMPvMVv/SxQ97lG4Q7LqwvtXaPv6Qzi/aQYXW7xm1pwoRuM+D4WdieJeyByNVe6HwyHEqb3sEuXkFomeE2AThAs/TP+1WoMNTVohl/F6tSLqDT7iwxV76FFwcB7EnQvwQBgoLdTYy7R7EjUD5xoGl7wFJaJ6wK6H0HBfkLwz3KmWcF4wcDgNagZelxjXOvoWhrgkcaCWtwhY47aNGSYtbqb7ObQ5otdjV5hghLByAtcic8q6mZYLWMuIhSeF29O1vKCATGpz+GJIFT7g5zR3tXR9SYWPd1eMnDa9NZYAagoJYRmgptv629DWfvWjvHcuRkzQtr504jjwfQAX/wPXDSgcgOJ4ftR6mEIdkYjXSHT8ugIep1nR4A/ju0YlzNU7XfIZsAYzIJ44I9i5MyfMQH81EJ0I6Ca+rcDe9R16sXE/5pZUso+v5r8qFmmvsQkAAA==", true)]
	[Ragtime.Metadata.MetadataLocation("Ragtime", "Ragtime.Security.User", "Ragtime.Security.User", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Security\\User\\User.metadata")]
	[Ragtime.Metadata.MetadataItem(typeof(User), "59326d0b-1eb1-4c24-944c-cd24c2206de4", "")]
	[LinqToDB.Mapping.Table("Ragtime_Security_User", IsColumnAttributeRequired = true)]
	public class User : System.Security.Principal.IIdentity, Ragtime.RefObject.IRefObject, Ragtime.RefObject.IReferencable, IAny, Ragtime.RefObject.IHasHistory, Ragtime.Data.IHasHierarchy, Ragtime.Data.IHasHierarchy<User>, Ragtime.RefObject.IHasFulltextLookup, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	{
		private static User _Anonymous;
		public static UserLoginEvent OnLoggedIn;
		public static UserLogoutEvent OnLoggedOut;
		private const string AdminUserName = "Администратор";
		private const string AdminRoleName = "Администратор";

		private Guid _Ref;
		private Guid _FamilyRef;
		private string _Presentation;
		private bool _Hidden;
		private List<Ragtime.Log> _Log;
		private List<Ragtime.RefObject.IRefObject> _Slaves;
		private Guid _Ver;
		private bool _Killed;
		private Guid _ParentRef;
		private User _Parent;
		private bool _IsFolder;
		private bool _CanHaveChildren;
		private Guid _LabelThumbprint;
		private Guid _CreateUserRef;
		private User _CreateUser;
		private DateTimeOffset _CreateDate;
		private Guid _ModifyUserRef;
		private User _ModifyUser;
		private DateTimeOffset _ModifyDate;
		private string _LookupText;
		private string _Name;
		private string _FullName;
		private string _Email;
		private string _Phone;
		private bool _Active;
		private bool _Engineer;
		private bool _Collective;
		private string _Notes;
		private byte[] _Password;
		private byte[] _Salt;
		private Ref<Role>[] _RoleRefs;
		private Guid _CopySource;
		private string _RecoverPasswordToken;
		private DateTimeOffset _RecoverPasswordTokenExpireDate;

		public static EntityEventHandler<User> OnDeserialized;
		private Ragtime.RefObject.Traits _Traits;
		private BitVector32 _HasValue = default(BitVector32);

		public static User Anonymous => Utils.Cached(ref _Anonymous, () => new User { IsAnonymous = true });

		public bool IsAnonymous { get; private set; }

		public static User Current
		{
			get { return Principal.Current.User; }
			set { Principal.Current = Principal.FromUser(value); }
		}

		string System.Security.Principal.IIdentity.AuthenticationType => "?";

		string System.Security.Principal.IIdentity.Name => Name;

		public bool IsAuthenticated => Ref != Guid.Empty;

		public static User TryGet(string name)
		{
			if (NullOrEmpty.IsNullOrEmpty(name))
				return null;
			return Records().Where(u => u.Name == name).FirstOrDefault();
		}

		public Role[] GetRoles(bool withKilled = false)
		{
			if (IsAnonymous)
				return new Role[0];
			Guid[] roleRefs = RefExtensions.ToValues(RoleRefs);
			return Role.Records(withKilled).Where(r => roleRefs.Contains(r.Ref)).ToArray();
		}

		public bool IsValidPassword(string password)
		{
			if (Password == null)
				SetPassword("");
			if (password == null)
				password = "";
			return CryptographicOperations.FixedTimeEquals(ComputeHash(password), Password);
		}

		public static string LogIn(string name, string password, bool remember, TimeSpan expiration)
		{
			User found = TryGet(name);
			User user = found;
			if (user != null)
			{
				if (!user.Active)
					user = null;
				else if (!user.IsValidPassword(password))
					user = null;
			}
			if (user == null)
			{
				if (found != null)
					Ragtime.Security.Log.LoginFailed(found).WriteLazy();
				ApplicationError.Throw("Неверное имя пользователя или пароль");
			}
			user.LogIn(remember, expiration);
			return Principal.Current.GetToken();
		}

		public static void LogOut()
		{
			Principal principal = Principal.Current;
			Principal.Current = Principal.Anonymous;
			OnLoggedOut?.Invoke(principal);
		}

		public void LogIn(bool remember, TimeSpan expiration)
		{
			if (Principal.Current.User.IsAuthenticated)
				LogOut();
			Principal principal = Principal.FromUser(this);
			Principal.Current = principal;
			OnLoggedIn?.Invoke(principal, remember, expiration);
		}

		public void SetPassword(string value)
		{
			if (value == null)
				value = "";
			Salt = new byte[32];
			new RNGCryptoServiceProvider().GetBytes(Salt);
			Password = ComputeHash(value);
		}

		private byte[] ComputeHash(string password)
		{
			if (password == null)
				password = "";
			byte[] data = new ByteArrayBuilder().Append(Salt).Append(password).Build(true, false);
			return new SHA256Managed().ComputeHash(data);
		}

		[Ragtime.Runtime.InitContent]
		public static void CreatePredefined()
		{
			using (Ragtime.Data.Database.Use("Main", false, false, default(Ragtime.Data.DbFlags)))
			{
				Role role = Role.Table().Where(r => r.Name == AdminRoleName).FirstOrDefault();
				if (role == null)
				{
					role = new Role { Name = AdminRoleName, FullName = AdminRoleName };
					role.Write();
				}
				User admin = Table().Where(u => u.Name == AdminUserName).FirstOrDefault();
				if (admin == null)
				{
					admin = new User
					{
						Name = AdminUserName,
						FullName = "Администратор системы",
						RoleRefs = new[] { new Ref<Role>(role.Ref) }
					};
					admin.SetPassword(Ragtime.Configuration.Current.Data["ragtime:security:AdminPassword"]);
					admin.Write();
				}
				var permissions = new PermissionSet(role.Ref);
				if (!permissions.Items.Any(item => item.Object.Name == "Security"))
				{
					var securityObject = new PermissionObject("Security", string.Empty);
					permissions.Items.Add(new PermissionItem { ActionId = ViewAction.ID, Object = securityObject, Value = true });
					permissions.Items.Add(new PermissionItem { ActionId = CreateAction.ID, Object = securityObject, Value = true });
					permissions.Items.Add(new PermissionItem { ActionId = UpdateAction.ID, Object = securityObject, Value = true });
					permissions.Items.Add(new PermissionItem { ActionId = DeleteAction.ID, Object = securityObject, Value = true });
					permissions.Write();
				}
			}
		}

		[Ragtime.Client.Ui]
		public static string Login(string loginName, string password)
		{
			return LogIn(loginName, password, true, TimeSpan.FromDays(1));
		}

		[Ragtime.Client.Ui(UseDb = false)]
		public static void Logout()
		{
			LogOut();
		}

		[Ragtime.Client.Ui(UseDb = false)]
		public static User GetCurrent()
		{
			User current = Current;
			return new User
			{
				Ref = current.Ref,
				Name = current.Name,
				FullName = current.FullName,
				Engineer = current.Engineer,
				Collective = current.Collective
			};
		}

		[Ragtime.Client.Ui]
		public static void SetPasswordFromUI(Guid userRef, string value)
		{
			User user = Get(userRef);
			CheckCanChangePassword(user);
			user.SetPassword(value);
			user.AddLog(Ragtime.Security.Log.ChangePassword(user));
			user.Write();
		}

		[Ragtime.Client.Ui]
		public static void ChangePassword(string old, string new1, string new2)
		{
			if (!Current.IsAuthenticated)
				throw new ApplicationError("Вы не вошли в систему");
			User user = Get(Current.Ref);
			CheckCanChangePassword(user);
			if (!user.IsValidPassword(old))
				throw new ApplicationError("Старый пароль неверен");
			if (new1 != new2)
				throw new ApplicationError("Новые пароли не совпадают");
			user.SetPassword(new1);
			user.Write();
		}

		public string GetAppeal()
		{
			string fullName = FullName?.Trim() ?? "";
			Match match = _ReMale1.Value.Match(fullName);
			if (match.Success)
				return "Уважаемый " + match.Groups[1].Value + " " + match.Groups[2].Value;
			match = _ReMale2.Value.Match(fullName);
			if (match.Success)
				return "Уважаемый " + match.Groups[2].Value + " " + match.Groups[3].Value;
			match = _ReFemale1.Value.Match(fullName);
			if (match.Success)
				return "Уважаемая " + match.Groups[1].Value + " " + match.Groups[2].Value;
			match = _ReFemale2.Value.Match(fullName);
			if (match.Success)
				return "Уважаемая " + match.Groups[2].Value + " " + match.Groups[3].Value;
			return "Уважаемый(ая) " + Name;
		}

		[Ragtime.Client.Ui]
		private static User InitiateRecoverPassword(string userId)
		{
			RecoverPassword recover = RecoverPassword.FromUserId(userId);
			recover.Initiate(false).Wait();
			return recover.User;
		}

		[Ragtime.Client.Ui]
		private static User CompleteRecoverPassword(string token, string password)
		{
			RecoverPassword recover = RecoverPassword.FromToken(token);
			recover.Complete(password);
			return recover.User;
		}

		[Ragtime.Client.Ui]
		private static string GetUserLoginName(Guid userRef, string token)
		{
			string result;
			if (userRef != Guid.Empty)
			{
				result = Table().Where(u => u.Ref == userRef).Select(u => u.Name).FirstOrDefault();
			}
			else if (!NullOrEmpty.IsNullOrEmpty(token))
			{
				try
				{
					result = RecoverPassword.FromToken(token).User.Name;
				}
				catch (ApplicationError error)
				{
					result = error.Message;
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		[Ragtime.Client.Ui]
		private static void SendInvitation(string[] userNames)
		{
			foreach (string userName in userNames)
				RecoverPassword.FromUserId(userName).Initiate(true).Wait();
		}

		private void FixPasswordAndSalt()
		{
			if (Password == null || Salt == null)
			{
				if (!NullOrEmpty.IsNullOrEmpty(Ref))
				{
					User stored = TryGet(Ref);
					if (stored != null)
					{
						Password = stored.Password;
						Salt = stored.Salt;
					}
				}
				if (Password == null)
					SetPassword(Guid.NewGuid().ToString());
			}
		}

		private void CopyPermissionsFromSource()
		{
			if (CopySource != Guid.Empty)
			{
				Permission.CopyAllFrom(CopySource, Ref);
				CopySource = Guid.Empty;
			}
		}

		private void UpdateMembership()
		{
			Guid oldThumbprint = Principal.FromUserRef(Ref, false).Thumbprint;
			Guid newThumbprint = Principal.GetThumprint(Ref, RefExtensions.ToValues(RoleRefs));
			if (oldThumbprint != newThumbprint)
			{
				Value.Delete(new Value.Filter { PrincipalThumbprint = oldThumbprint });
				Ragtime.Security.Log.NewRoles(this).WriteLazy();
			}
			Cache.Invalidate();
		}

		private static void CheckCanChangePassword(User user)
		{
			if (Current.Ref == user.Ref)
				ApplicationError.ThrowIf(user.Collective, "'" + user.Name + "' - это коллективная учетная запись. Пароль коллективной учетной записи может сменить только администратор.");
			else
				Guard.CheckPermission(new UpdateAction());
		}

		public static Ragtime.Metadata.RefObject Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(User), true);

		public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

		[LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
		public Guid Ref
		{
			get => _Ref;
			set
			{
				_Ref = value;
				DoAfterChangeRef(value);
			}
		}

		private void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}

		public static Ragtime.Metadata.Field RefMetadata => Metadata.Fields.Get("Ref");

		[LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
		public Guid FamilyRef
		{
			get => _FamilyRef;
			set => _FamilyRef = value;
		}

		public static Ragtime.Metadata.Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");

		[LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Presentation
		{
			get => _Presentation;
			set => _Presentation = value;
		}

		public static Ragtime.Metadata.Field PresentationMetadata => Metadata.Fields.Get("Presentation");

		[LinqToDB.Mapping.Column("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
		public bool Hidden
		{
			get => _Hidden;
			set => _Hidden = value;
		}

		public static Ragtime.Metadata.Field HiddenMetadata => Metadata.Fields.Get("Hidden");

		public List<Ragtime.Log> Log
		{
			get
			{
				if (!GetHasValue(0))
					SetHasValue(0, true);
				return _Log;
			}
			set
			{
				_Log = value;
				SetHasValue(0, true);
			}
		}

		public static Ragtime.Metadata.Field LogMetadata => Metadata.Fields.Get("Log");

		public List<Ragtime.RefObject.IRefObject> Slaves
		{
			get
			{
				if (!GetHasValue(1))
				{
					DoLoadSlaves(ref _Slaves);
					SetHasValue(1, true);
				}
				return _Slaves;
			}
			set
			{
				_Slaves = value;
				SetHasValue(1, true);
			}
		}

		private void DoLoadSlaves(ref List<Ragtime.RefObject.IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
		}

		public static Ragtime.Metadata.Field SlavesMetadata => Metadata.Fields.Get("Slaves");

		[LinqToDB.Mapping.Column("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
		public Guid Ver
		{
			get => _Ver;
			set => _Ver = value;
		}

		public static Ragtime.Metadata.Field VerMetadata => Metadata.Fields.Get("Ver");

		[LinqToDB.Mapping.Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
		public bool Killed
		{
			get => _Killed;
			set => _Killed = value;
		}

		public static Ragtime.Metadata.Field KilledMetadata => Metadata.Fields.Get("Killed");

		[LinqToDB.Mapping.Column("ParentRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "ParentRef", DataType = LinqToDB.DataType.Guid)]
		public Guid ParentRef
		{
			get => _ParentRef;
			set => _ParentRef = value;
		}

		public static Ragtime.Metadata.Field ParentRefMetadata => Metadata.Fields.Get("ParentRef");

		[LinqToDB.Mapping.Association(ThisKey = "ParentRef", OtherKey = "Ref", CanBeNull = true)]
		public User Parent
		{
			get => CodeHelper.GetCached(ParentRef, ref _Parent);
			set => CodeHelper.SetCached(ref _Parent, value, r => ParentRef = r);
		}

		public string ParentPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ParentRef, null);

		[LinqToDB.Mapping.Column("IsFolder", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "IsFolder", DataType = LinqToDB.DataType.Boolean)]
		public bool IsFolder
		{
			get => _IsFolder;
			set => _IsFolder = value;
		}

		public static Ragtime.Metadata.Field IsFolderMetadata => Metadata.Fields.Get("IsFolder");

		[LinqToDB.Mapping.Column("CanHaveChildren", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "CanHaveChildren", DataType = LinqToDB.DataType.Boolean)]
		public bool CanHaveChildren
		{
			get => _CanHaveChildren;
			set => _CanHaveChildren = value;
		}

		public static Ragtime.Metadata.Field CanHaveChildrenMetadata => Metadata.Fields.Get("CanHaveChildren");

		[LinqToDB.Mapping.Column("LabelThumbprint", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "LabelThumbprint", DataType = LinqToDB.DataType.Guid)]
		public Guid LabelThumbprint
		{
			get => _LabelThumbprint;
			set => _LabelThumbprint = value;
		}

		public static Ragtime.Metadata.Field LabelThumbprintMetadata => Metadata.Fields.Get("LabelThumbprint");

		[LinqToDB.Mapping.Column("CreateUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "CreateUserRef", DataType = LinqToDB.DataType.Guid)]
		public Guid CreateUserRef
		{
			get => _CreateUserRef;
			set => _CreateUserRef = value;
		}

		public static Ragtime.Metadata.Field CreateUserRefMetadata => Metadata.Fields.Get("CreateUserRef");

		[LinqToDB.Mapping.Association(ThisKey = "CreateUserRef", OtherKey = "Ref", CanBeNull = true)]
		public User CreateUser
		{
			get => CodeHelper.GetCached(CreateUserRef, ref _CreateUser);
			set => CodeHelper.SetCached(ref _CreateUser, value, r => CreateUserRef = r);
		}

		public string CreateUserPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateUserRef, null);

		[LinqToDB.Mapping.Column("CreateDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
		[Ragtime.Data.ColumnDeclaration(Name = "CreateDate", DataType = LinqToDB.DataType.DateTimeOffset)]
		public DateTimeOffset CreateDate
		{
			get => _CreateDate;
			set => _CreateDate = value;
		}

		public static Ragtime.Metadata.Field CreateDateMetadata => Metadata.Fields.Get("CreateDate");

		[LinqToDB.Mapping.Column("ModifyUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "ModifyUserRef", DataType = LinqToDB.DataType.Guid)]
		public Guid ModifyUserRef
		{
			get => _ModifyUserRef;
			set => _ModifyUserRef = value;
		}

		public static Ragtime.Metadata.Field ModifyUserRefMetadata => Metadata.Fields.Get("ModifyUserRef");

		[LinqToDB.Mapping.Association(ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true)]
		public User ModifyUser
		{
			get => CodeHelper.GetCached(ModifyUserRef, ref _ModifyUser);
			set => CodeHelper.SetCached(ref _ModifyUser, value, r => ModifyUserRef = r);
		}

		public string ModifyUserPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ModifyUserRef, null);

		[LinqToDB.Mapping.Column("ModifyDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
		[Ragtime.Data.ColumnDeclaration(Name = "ModifyDate", DataType = LinqToDB.DataType.DateTimeOffset)]
		public DateTimeOffset ModifyDate
		{
			get => _ModifyDate;
			set => _ModifyDate = value;
		}

		public static Ragtime.Metadata.Field ModifyDateMetadata => Metadata.Fields.Get("ModifyDate");

		[LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
		public string LookupText
		{
			get => _LookupText;
			set => _LookupText = value;
		}

		public static Ragtime.Metadata.Field LookupTextMetadata => Metadata.Fields.Get("LookupText");

		[LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Name
		{
			get => _Name;
			set => _Name = value;
		}

		public static Ragtime.Metadata.Field NameMetadata => Metadata.Fields.Get("Name");

		[LinqToDB.Mapping.Column("FullName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "FullName", DataType = LinqToDB.DataType.NVarChar, Length = 1024, Null = true)]
		public string FullName
		{
			get => _FullName;
			set => _FullName = value;
		}

		public static Ragtime.Metadata.Field FullNameMetadata => Metadata.Fields.Get("FullName");

		[LinqToDB.Mapping.Column("Email", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "Email", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Email
		{
			get => _Email;
			set => _Email = value;
		}

		public static Ragtime.Metadata.Field EmailMetadata => Metadata.Fields.Get("Email");

		[LinqToDB.Mapping.Column("Phone", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "Phone", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Phone
		{
			get => _Phone;
			set => _Phone = value;
		}

		public static Ragtime.Metadata.Field PhoneMetadata => Metadata.Fields.Get("Phone");

		[LinqToDB.Mapping.Column("Active", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "Active", DataType = LinqToDB.DataType.Boolean)]
		public bool Active
		{
			get => _Active;
			set => _Active = value;
		}

		public static Ragtime.Metadata.Field ActiveMetadata => Metadata.Fields.Get("Active");

		[LinqToDB.Mapping.Column("Engineer", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "Engineer", DataType = LinqToDB.DataType.Boolean)]
		public bool Engineer
		{
			get => _Engineer;
			set => _Engineer = value;
		}

		public static Ragtime.Metadata.Field EngineerMetadata => Metadata.Fields.Get("Engineer");

		[LinqToDB.Mapping.Column("Collective", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "Collective", DataType = LinqToDB.DataType.Boolean)]
		public bool Collective
		{
			get => _Collective;
			set => _Collective = value;
		}

		public static Ragtime.Metadata.Field CollectiveMetadata => Metadata.Fields.Get("Collective");

		[LinqToDB.Mapping.Column("Notes", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "Notes", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
		public string Notes
		{
			get => _Notes;
			set => _Notes = value;
		}

		public static Ragtime.Metadata.Field NotesMetadata => Metadata.Fields.Get("Notes");

		[LinqToDB.Mapping.Column("Password", CanBeNull = true, DataType = LinqToDB.DataType.Binary)]
		[Ragtime.Data.ColumnDeclaration(Name = "Password", DataType = LinqToDB.DataType.Binary, Length = 32, Null = true)]
		public byte[] Password
		{
			get => _Password;
			set => _Password = value;
		}

		public static Ragtime.Metadata.Field PasswordMetadata => Metadata.Fields.Get("Password");

		[LinqToDB.Mapping.Column("Salt", CanBeNull = true, DataType = LinqToDB.DataType.Binary)]
		[Ragtime.Data.ColumnDeclaration(Name = "Salt", DataType = LinqToDB.DataType.Binary, Length = 32, Null = true)]
		public byte[] Salt
		{
			get => _Salt;
			set => _Salt = value;
		}

		public static Ragtime.Metadata.Field SaltMetadata => Metadata.Fields.Get("Salt");

		[LinqToDB.Mapping.Column("RoleRefs", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "RoleRefs", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
		public Ref<Role>[] RoleRefs
		{
			get => _RoleRefs;
			set => _RoleRefs = value;
		}

		public static Ragtime.Metadata.Field RoleRefsMetadata => Metadata.Fields.Get("RoleRefs");

		public string[] RoleRefsPresentation => RoleRefs
			.Select(r => Ragtime.Presentation.Service.Get(Guid.Parse("2867dba4-923e-4538-a571-952676418c96"), r, null))
			.ToArray();

		public Guid CopySource
		{
			get
			{
				if (!GetHasValue(2))
					SetHasValue(2, true);
				return _CopySource;
			}
			set
			{
				_CopySource = value;
				SetHasValue(2, true);
			}
		}

		public static Ragtime.Metadata.Field CopySourceMetadata => Metadata.Fields.Get("CopySource");

		[LinqToDB.Mapping.Column("RecoverPasswordToken", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "RecoverPasswordToken", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
		public string RecoverPasswordToken
		{
			get => _RecoverPasswordToken;
			set => _RecoverPasswordToken = value;
		}

		public static Ragtime.Metadata.Field RecoverPasswordTokenMetadata => Metadata.Fields.Get("RecoverPasswordToken");

		[LinqToDB.Mapping.Column("RecoverPasswordTokenExpireDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
		[Ragtime.Data.ColumnDeclaration(Name = "RecoverPasswordTokenExpireDate", DataType = LinqToDB.DataType.DateTimeOffset)]
		public DateTimeOffset RecoverPasswordTokenExpireDate
		{
			get => _RecoverPasswordTokenExpireDate;
			set => _RecoverPasswordTokenExpireDate = value;
		}

		public static Ragtime.Metadata.Field RecoverPasswordTokenExpireDateMetadata => Metadata.Fields.Get("RecoverPasswordTokenExpireDate");

		private bool GetHasValue(int flag)
		{
			return _HasValue[1 << flag];
		}

		private void SetHasValue(int flag, bool value = true)
		{
			_HasValue[1 << flag] = value;
		}

		public static LinqToDB.ITable<User> Table() => Ragtime.Data.Database.GetTable<User>();

		public static LinqToDB.ITable<T> Table<T>() where T : User => Ragtime.Data.Database.GetTable<T>();

		public static LinqToDB.ITable<User> Table(bool withCalculatedFields) => Ragtime.Data.Database.GetTable<User>();

		public static IQueryable<User> ApplyParameters(IQueryable<User> data, User.Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			data = Ragtime.TableViewer.TableFilterExtensions.Where(data, parameters.GetFilter<User>());
			if (!parameters.WithKilled)
				data = data.Where(u => !u.Killed);
			return data;
		}

		public static User.RuleSet GetRuleSet(object entity)
		{
			var user = entity as User;
			var rules = new User.RuleSet();
			if (user != null)
			{
				foreach (Ragtime.RefObject.ITrait trait in user._Traits.GetActive(user))
					rules.Traits[trait.TypeId] = trait.GetRuleSet();
			}
			rules.TurnRecommendedIntoRequired();
			if (user?.Killed ?? false)
				rules.ReadOnly();
			return rules;
		}

		public User()
		{
			DoConstruct();
		}

		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			Guid sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
			DoMakeNew(sourceRef);
		}

		private void DoConstruct()
		{
			Active = true;
		}

		private void DoMakeNew(Guid sourceRef)
		{
			CopySource = sourceRef;
		}

		public static IQueryable<User> Records(bool withKilled, bool withHidden)
		{
			IQueryable<User> records = Table(true);
			if (!withKilled)
				records = records.Where(u => !u.Killed);
			if (!withHidden)
				records = records.Where(u => !u.Hidden);
			return records;
		}

		public static IQueryable<User> Records() => Records(false, false);

		public static IQueryable<User> Records(bool withKilled) => Records(withKilled, false);

		public void GeneratePresentation()
		{
			Presentation = null;
			GetPresentation();
			if (string.IsNullOrEmpty(Presentation))
				Presentation = Name ?? "";
		}

		private void GetPresentation()
		{
			Presentation = FullName;
		}

		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)") =>
			Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), @ref, null) ?? defaultValue;

		[Ragtime.Runtime.Init]
		private static void PresentationInit()
		{
			Guid typeId = Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4");
			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new[] { "Numerator" });
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new[] { "Numerator" });
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", new[] { "Numerator" });
			AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", new[] { "Numerator" });
		}

		public static User Get(Guid @ref, bool withTableParts = false)
		{
			User user = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(user == null, "C549B6378222.User", string.Format("User не найден.Ref={0}", @ref));
			return user;
		}

		public static User TryGet(Guid @ref, bool withTableParts = false)
		{
			User user = Records(true, true).Where(u => u.Ref == @ref).FirstOrDefault();
			if (user != null && withTableParts)
				user.LoadTableParts();
			return user;
		}

		public void Write()
		{
			using (Ragtime.Data.TransactionScope transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				Complete();
				Calculate();
				Validate();
				Store();
				transaction.Commit();
			}
		}

		public static void Write(IEnumerable<User> records)
		{
			using (Ragtime.Data.TransactionScope transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				foreach (User record in records)
				{
					record.Complete();
					record.Calculate();
					record.Validate();
				}
				Store(records);
				transaction.Commit();
			}
		}

		public void Complete()
		{
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			DoComplete();
			ApplyRules();
			if (NullOrEmpty.IsNullOrEmpty(FamilyRef))
				FamilyRef = Ref;
		}

		private void DoComplete()
		{
			if (NullOrEmpty.IsNullOrEmpty(FullName))
				FullName = Name;
			FixPasswordAndSalt();
		}

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();
			Action<IEnumerable<string>> addResult = values =>
			{
				foreach (string value in values)
					result.Add(value);
			};
			OnCalculate.Delegate?.Invoke(this, sources, addResult);
			return result;
		}

		public void Validate()
		{
			User old = null;
			Func<User> getOld = () =>
			{
				if (old == null && Ref != Guid.Empty)
				{
					using (Ragtime.Data.Database.UseMarsClone())
					{
						old = TryGet(Ref);
					}
				}
				return old;
			};
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () =>
			{
				if (diff == null)
					diff = new User.Diff().Get(getOld(), this);
				return diff;
			};
			User.RuleSet rules = GetRuleSet(this);
			string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (IsFolder)
			{
				ApplicationError.ThrowIf(rules.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Имя': значение не указано. Расположение: " + location);
			}
			else
			{
				ApplicationError.ThrowIf(rules.Ref.Required == true && NullOrEmpty.IsNullOrEmpty(Ref), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.FamilyRef.Required == true && NullOrEmpty.IsNullOrEmpty(FamilyRef), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Hidden.Required == true && NullOrEmpty.IsNullOrEmpty(Hidden), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Ver.Required == true && NullOrEmpty.IsNullOrEmpty(Ver), () => "Поле 'Ver': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Killed.Required == true && NullOrEmpty.IsNullOrEmpty(Killed), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Parent.Required == true && NullOrEmpty.IsNullOrEmpty(ParentRef), () => "Поле 'Родитель': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.IsFolder.Required == true && NullOrEmpty.IsNullOrEmpty(IsFolder), () => "Поле 'IsFolder': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.CanHaveChildren.Required == true && NullOrEmpty.IsNullOrEmpty(CanHaveChildren), () => "Поле 'CanHaveChildren': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.LabelThumbprint.Required == true && NullOrEmpty.IsNullOrEmpty(LabelThumbprint), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.CreateUser.Required == true && NullOrEmpty.IsNullOrEmpty(CreateUserRef), () => "Поле 'Кто создал': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.CreateDate.Required == true && NullOrEmpty.IsNullOrEmpty(CreateDate), () => "Поле 'Дата создания': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.ModifyUser.Required == true && NullOrEmpty.IsNullOrEmpty(ModifyUserRef), () => "Поле 'Кто изменил': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.ModifyDate.Required == true && NullOrEmpty.IsNullOrEmpty(ModifyDate), () => "Поле 'Дата изменения': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Имя': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.FullName.Required == true && (FullName?.Trim() ?? "") == "", () => "Поле 'Полное имя': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Email.Required == true && (Email?.Trim() ?? "") == "", () => "Поле 'e-mail': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Phone.Required == true && (Phone?.Trim() ?? "") == "", () => "Поле 'Телефон': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Active.Required == true && NullOrEmpty.IsNullOrEmpty(Active), () => "Поле 'Aктивен': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Engineer.Required == true && NullOrEmpty.IsNullOrEmpty(Engineer), () => "Поле 'Инженер': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Collective.Required == true && NullOrEmpty.IsNullOrEmpty(Collective), () => "Поле 'Коллективная учетная запись': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Notes.Required == true && (Notes?.Trim() ?? "") == "", () => "Поле 'Заметки': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Password.Required == true && Password == null, () => "Поле 'Хеш пароля': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.Salt.Required == true && Salt == null, () => "Поле 'Соль пароля': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.RoleRefs.Required == true && RoleRefs == null, () => "Поле 'Роли': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.RecoverPasswordToken.Required == true && (RecoverPasswordToken?.Trim() ?? "") == "", () => "Поле 'Токен смены пароля': значение не указано. Расположение: " + location);
				ApplicationError.ThrowIf(rules.RecoverPasswordTokenExpireDate.Required == true && NullOrEmpty.IsNullOrEmpty(RecoverPasswordTokenExpireDate), () => "Поле 'Дата, когда кончается срок действия токена смены пароля': значение не указано. Расположение: " + location);
			}
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
			DoValidate(getOld, getDiff);
		}

		private void DoValidate(Func<User> getOld, Func<EntityDiff> getDiff)
		{
			bool nameTaken = Records().Any(u => u.Ref != Ref && u.Name == Name);
			ApplicationError.ThrowIf(nameTaken, "Имя пользователя неуникально");
			if (NullOrEmpty.IsNotNullOrEmpty(Email))
			{
				bool emailTaken = Records().Any(u => u.Ref != Ref && u.Email.ToLower() == Email.ToLower());
				ApplicationError.ThrowIf(emailTaken, "Адрес электронной почты неуникален");
			}
		}

		public void ApplyRules()
		{
			if (NullOrEmpty.IsNullOrEmpty(Ref))
				Ref = DbId.New();
			if (Presentation != null && Presentation.Length > 255)
				Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			LabelThumbprint = Guard.CreateLabel(this);
			OnApplyRules.Delegate?.Invoke(this);
		}

		public void Store()
		{
			using (Ragtime.Data.TransactionScope transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				PreStore();
				BeforeStore.Delegate?.Invoke(this);
				Ragtime.Data.Database.InsertOrReplace(this);
				WriteLog();
				AfterStore.Delegate?.Invoke(this);
				DoAfterStore();
				transaction.Commit();
			}
			Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}

		private void DoAfterStore()
		{
			CopyPermissionsFromSource();
			UpdateMembership();
		}

		public static void Store(IEnumerable<User> records)
		{
			using (Ragtime.Data.TransactionScope transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				foreach (User record in records)
				{
					record.PreStore();
					BeforeStore.Delegate?.Invoke(record);
				}
				Ragtime.Data.Database.Merge<User>(records, 0);
				WriteLog(records);
				foreach (User record in records)
				{
					AfterStore.Delegate?.Invoke(record);
					record.DoAfterStore();
				}
				transaction.Commit();
			}
			foreach (User record in records)
				Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}

		private void PreStore()
		{
			string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (Presentation != null && Presentation.Length > 255)
				Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => "Поле 'Имя' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(FullName != null && FullName.Length > 1024, () => "Поле 'Полное имя' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Email != null && Email.Length > 255, () => "Поле 'e-mail' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Phone != null && Phone.Length > 255, () => "Поле 'Телефон' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Notes != null && Notes.Length > 4000, () => "Поле 'Заметки' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(RecoverPasswordToken != null && RecoverPasswordToken.Length > 50, () => "Поле 'Токен смены пароля' слишком длинное. Расположение: " + location);
		}

		public static void Delete(Guid @ref)
		{
			User old;
			using (Ragtime.Data.Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}
			Delete(@ref, () => old);
		}

		private static void Delete(Guid @ref, Func<User> getOld)
		{
			using (Ragtime.Data.TransactionScope transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				transaction.Commit();
			}
		}

		private static void _Delete(Guid @ref)
		{
			LinqToDB.LinqExtensions.Delete(Table().Where(u => u.Ref == @ref));
		}

		void Ragtime.RefObject.IRefObject._Delete() => _Delete(Ref);

		public void Delete() => User.Delete(Ref, () => this);

		public void Kill()
		{
			using (Ragtime.Data.TransactionScope transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				BeforeKill.Delegate?.Invoke(this);
				Killed = true;
				Store();
				AfterKill.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}

		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using (Ragtime.Data.TransactionScope transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed = false;
				Write();
				AfterRevive.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}

		public void Present()
		{
		}

		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);

		public static void WriteLog(IEnumerable<User> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);

		public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);

		public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);

		public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);

		Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;

		public IEnumerable<object> GetTablePart(string name)
		{
			throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
		}

		public void RemoveEmptyLinesFromTableParts()
		{
		}

		public void LoadTableParts()
		{
		}

		public void LinkTableParts(bool finalize)
		{
		}

		[Ragtime.Runtime.Init]
		private static void ApiInit()
		{
			Ragtime.Ref<User>.Initialize();
			Array<Ref<User>>.Initialize();
			OnDeserialized += e => e.LinkTableParts(true);
			DoInitializeDatabase();
		}

		private static void DoInitializeDatabase()
		{
			AfterStore += e => Cache.Invalidate();
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedCallback(System.Runtime.Serialization.StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}

		public static SelfGuard Guard => new SelfGuard();

		IGuard Ragtime.RefObject.IRefObject.Guard => Guard;

		public static IQueryable<User> PermittedRecords(bool withKilled) => Guard.Permitted<User>(Records(withKilled), u => u.LabelThumbprint, null);

		public static IQueryable<User> PermittedRecords() => PermittedRecords(false);

		[Ragtime.Runtime.Init]
		public static void HistoryInit()
		{
			BeforeKill += e => e.AddLog(Ragtime.RefObject.Log.Killed());
			BeforeRevive += e => e.AddLog(Ragtime.RefObject.Log.Revived());
			OnMakeNew += (e, sourceRef) =>
			{
				e.CreateUserRef = Guid.Empty;
				e.CreateDate = default(DateTimeOffset);
				e.ModifyUserRef = Guid.Empty;
				e.ModifyDate = default(DateTimeOffset);
			};
			OnComplete += e =>
			{
				if (NullOrEmpty.IsNullOrEmpty(e.Ref))
				{
					e.CreateUserRef = Current.Ref;
					e.CreateDate = DateUtils.ClientNow;
				}
				e.ModifyUserRef = Current.Ref;
				e.ModifyDate = DateUtils.ClientNow;
			};
		}

		[Ragtime.Runtime.Init]
		public static void HierarchyInit()
		{
			Guid typeId = Metadata.Id;
			OnValidate += (e, getOld, getDiff) =>
			{
				Ragtime.Data.Hierarchy.Tree tree = Ragtime.RefObject.Data.GetTree<User>(null, null);
				ApplicationError.ThrowIf(tree.IsSubtreePart(e.ParentRef, e.Ref), "Родитель указан неверно. Указанный родитель является ребенком этой записи или этой же записью");
				ApplicationError.ThrowIf(e.ParentRef != Guid.Empty && !tree.CanHaveChildren(e.ParentRef), "Указанный родитель не может иметь дочерних элементов");
				ApplicationError.ThrowIf(!e.IsFolder && tree.HasChildFolders(e.Ref), "Среди детей элемента имеются папки, что не допускается");
			};
			AfterStore += e => Ragtime.Data.Hierarchy.Service.Update(typeId, e.Ref, e.ParentRef, e.IsFolder, e.CanHaveChildren);
			AfterDelete += (@ref, getOld) => Ragtime.Data.Hierarchy.Service.Forget(typeId);
		}

		public void GenerateLookupText()
		{
			var builder = new Ragtime.RefObject.FullTextBuilder();
			builder.Add(Presentation, false);
			LookupText = builder.Build();
		}

		[Ragtime.Runtime.Init]
		public static void FullTextLookupInit()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new[] { "Presentation" });
			OnComplete.Add(e => e.GenerateLookupText(), "FullText", new[] { "Presentation" });
		}

		public T GetTrait<T>(bool create = false) where T : Ragtime.RefObject.ITrait => _Traits.Get<T>(this, create, false);

		public IEnumerable<Ragtime.RefObject.ITrait> GetTraits() => _Traits.GetActive(this);

		public void SetTrait<T>(T value) where T : Ragtime.RefObject.ITrait => _Traits.Set(this, value);

		public void RemoveTrait<T>() => _Traits.Remove<T>();

		ref Ragtime.RefObject.Traits Ragtime.RefObject.IRefObject.Traits => ref _Traits;

		public static void OnQueryTrait<T>(Func<User, T> handler) where T : Ragtime.RefObject.ITrait =>
			Ragtime.RefObject.Traits.SetQueryTraitHandle(typeof(User), typeof(T), owner => handler(owner as User));

		[Ragtime.Runtime.Init]
		public static void TraitsInit()
		{
			Type type = typeof(User);
			if (!Ragtime.RefObject.Trait.Exists(type))
				return;
			BeforeMakeNew += e => e._Traits.GetAll(e, true);
			OnMakeNew += (owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete += owner => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
			OnCalculate += (owner, sources, result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate += (owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
			OnApplyRules += owner => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
			BeforeStore += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
			AfterStore += owner => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
			BeforeDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			AfterDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
			BeforeKill += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
			AfterKill += owner => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += owner => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
		}

		public static IEnumerable<Ragtime.RefObject.IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return null;
		}

		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return null;
		}

		public static TypedRef GetMaster(Guid @ref)
		{
			return new TypedRef();
		}

		[Ragtime.Runtime.Init]
		private static void SlavesInit()
		{
			AfterStore.Add(e =>
			{
				if (e.GetHasValue(1))
					Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<User>(Metadata.Id, @ref);
			});
			AfterKill.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<User>(Metadata.Id, e.Ref);
				e._Slaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<User>(Metadata.Id, e.Ref);
				e._Slaves = null;
				e.SetHasValue(1, false);
			});
			BeforeMakeNew.Add(e =>
			{
				e.Slaves = e.Slaves;
			});
			OnMakeNew.Add((e, sourceRef) =>
			{
				foreach (Ragtime.RefObject.IRefObject slave in e.Slaves)
					slave.MakeNew();
			});
		}

		Ragtime.Metadata.IMetadataObject Ragtime.ImportExport.IExportable.Metadata => Metadata;

		string Ragtime.ImportExport.IExportable.GetKey() => string.Format("{0}[{1}]", Metadata.FullName, Ref);

		string Ragtime.ImportExport.IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;

		void Ragtime.ImportExport.IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);

		IEnumerable<Ragtime.ImportExport.IExportable> Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<Ragtime.ImportExport.IExportable>();

		string Ragtime.ImportExport.IImportable.GetKey() => string.Format("{0}[{1}]", Metadata.FullName, Ref);

		string Ragtime.ImportExport.IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;

		bool Ragtime.ImportExport.IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);

		void Ragtime.ImportExport.IImportable.Write() => Write();

		void Ragtime.ImportExport.IImportable.Delete(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);

		private static Lazy<Regex> _ReMale1 = new Lazy<Regex>(() => new Regex("(\\S+)\\s+(\\S+вич)\\s+(\\S+)"));
		private static Lazy<Regex> _ReMale2 = new Lazy<Regex>(() => new Regex("(\\S+)\\s+(\\S+)\\s+(\\S+вич)"));
		private static Lazy<Regex> _ReFemale1 = new Lazy<Regex>(() => new Regex("(\\S+)\\s+(\\S+вна)\\s+(\\S+)"));
		private static Lazy<Regex> _ReFemale2 = new Lazy<Regex>(() => new Regex("(\\S+)\\s+(\\S+)\\s+(\\S+вна)"));

		public static Event<EntityEventHandler<User>> BeforeMakeNew = new Event<EntityEventHandler<User>>();
		public static Event<Ragtime.RefObject.NewEventHandler<Guid, User>> OnMakeNew = new Event<Ragtime.RefObject.NewEventHandler<Guid, User>>();
		public static Event<EntityEventHandler<User>> OnComplete = new Event<EntityEventHandler<User>>();
		public static Event<Ragtime.Calculation.CalculationEventHandler<User>> OnCalculate = new Event<Ragtime.Calculation.CalculationEventHandler<User>>();
		public static Event<Ragtime.RefObject.ValidateEventHandler<User>> OnValidate = new Event<Ragtime.RefObject.ValidateEventHandler<User>>();
		public static Event<EntityEventHandler<User>> OnApplyRules = new Event<EntityEventHandler<User>>();
		public static Event<EntityEventHandler<User>> BeforeStore = new Event<EntityEventHandler<User>>();
		public static Event<EntityEventHandler<User>> AfterStore = new Event<EntityEventHandler<User>>();
		public static Event<Ragtime.RefObject.DeleteEventHandler<Guid, User>> BeforeDelete = new Event<Ragtime.RefObject.DeleteEventHandler<Guid, User>>();
		public static Event<Ragtime.RefObject.DeleteEventHandler<Guid, User>> AfterDelete = new Event<Ragtime.RefObject.DeleteEventHandler<Guid, User>>();
		public static Event<EntityEventHandler<User>> BeforeKill = new Event<EntityEventHandler<User>>();
		public static Event<EntityEventHandler<User>> AfterKill = new Event<EntityEventHandler<User>>();
		public static Event<EntityEventHandler<User>> BeforeRevive = new Event<EntityEventHandler<User>>();
		public static Event<EntityEventHandler<User>> AfterRevive = new Event<EntityEventHandler<User>>();
		public static Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>>();

		[Ragtime.Metadata.Metadata(typeof(User), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public static Ragtime.Metadata.Parameter.Collection Metadata => User.Metadata.Parameters;

			public bool WithKilled { get; set; }

			public static Ragtime.Metadata.Parameter WithKilledMetadata => Metadata.Get("WithKilled");

			public override void Complete()
			{
				if (!HasValue("WithKilled"))
					WithKilled = false;
			}

			public override void Validate()
			{
				ValidateRequired(Metadata);
			}

			public Ragtime.TableViewer.TableFilter GetFilter<T>()
			{
				return this.GetFilter<T>(Metadata);
			}
		}

		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : Ragtime.ViewModel.IRuleSet
		{
			public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Hidden = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Log = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState Slaves = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Ver = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Killed = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Parent = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState IsFolder = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState CanHaveChildren = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState LabelThumbprint = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState CreateUser = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState CreateDate = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState ModifyUser = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState ModifyDate = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public Ragtime.ViewModel.FieldState FullName = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Email = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Phone = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Active = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Engineer = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Collective = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Notes = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Password = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Salt = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState RoleRefs = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState CopySource = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState RecoverPasswordToken = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState RecoverPasswordTokenExpireDate = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();

			public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
			{
				if (action == null)
					return;
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Parent);
				action(IsFolder);
				action(CanHaveChildren);
				action(CreateUser);
				action(CreateDate);
				action(ModifyUser);
				action(ModifyDate);
				action(Name);
				action(FullName);
				action(Email);
				action(Phone);
				action(Active);
				action(Engineer);
				action(Collective);
				action(Notes);
				action(Password);
				action(Salt);
				action(RoleRefs);
				action(CopySource);
				foreach (Ragtime.ViewModel.IRuleSet traitRules in Traits.Values)
					traitRules.ForEach(action);
			}

			public void ReadOnly() => ForEach(state => state.ReadOnly = true);

			public void TurnRecommendedIntoRequired() => ForEach(state =>
			{
				if (state.Recommended == true)
					state.Required = true;
			});
		}

		[Ragtime.DataService.Service("Ragtime.Security.User")]
		internal class DataServiceHandler
		{
			[Ragtime.DataService.Method]
			public static void Query59326d0b1eb14c24944ccd24c2206de4(Ragtime.DataService.Call call)
			{
				User[] users = Ragtime.Data.DynamicFilterHelper.Where(User.PermittedRecords(), call.TryGetParam<Ragtime.Data.DynamicFilter<User>>("filter")).ToArray();
				call.SetResult(users, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
			}
		}

		public class Diff
		{
			private EntityDiff.Builder _Result = new EntityDiff.Builder();

			public EntityDiff Get(User a, User b)
			{
				CompareUser(a, b);
				return _Result.Build();
			}

			private bool CompareUser(User a, User b)
			{
				var fields = User.Metadata.Fields;
				bool changed = false;
				if (a == null || b == null) return _Result.Set(User.Metadata, a != b);
				changed |= _Result.Set(fields.GetGetter("Ref"), a.Ref != b.Ref);
				changed |= _Result.Set(fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
				changed |= _Result.Set(fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
				changed |= _Result.Set(fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
				changed |= _Result.Set(fields.GetGetter("Ver"), a.Ver != b.Ver);
				changed |= _Result.Set(fields.GetGetter("Killed"), a.Killed != b.Killed);
				changed |= _Result.Set(fields.GetGetter("ParentRef"), a.ParentRef != b.ParentRef);
				changed |= _Result.Set(fields.GetGetter("IsFolder"), a.IsFolder != b.IsFolder);
				changed |= _Result.Set(fields.GetGetter("CanHaveChildren"), a.CanHaveChildren != b.CanHaveChildren);
				changed |= _Result.Set(fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
				changed |= _Result.Set(fields.GetGetter("CreateUserRef"), a.CreateUserRef != b.CreateUserRef);
				changed |= _Result.Set(fields.GetGetter("CreateDate"), a.CreateDate != b.CreateDate);
				changed |= _Result.Set(fields.GetGetter("ModifyUserRef"), a.ModifyUserRef != b.ModifyUserRef);
				changed |= _Result.Set(fields.GetGetter("ModifyDate"), a.ModifyDate != b.ModifyDate);
				changed |= _Result.Set(fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
				changed |= _Result.Set(fields.GetGetter("Name"), a.Name != b.Name);
				changed |= _Result.Set(fields.GetGetter("FullName"), a.FullName != b.FullName);
				changed |= _Result.Set(fields.GetGetter("Email"), a.Email != b.Email);
				changed |= _Result.Set(fields.GetGetter("Phone"), a.Phone != b.Phone);
				changed |= _Result.Set(fields.GetGetter("Active"), a.Active != b.Active);
				changed |= _Result.Set(fields.GetGetter("Engineer"), a.Engineer != b.Engineer);
				changed |= _Result.Set(fields.GetGetter("Collective"), a.Collective != b.Collective);
				changed |= _Result.Set(fields.GetGetter("Notes"), a.Notes != b.Notes);
				changed |= _Result.Set(fields.GetGetter("Password"), ArraysDiffer(a.Password, b.Password));
				changed |= _Result.Set(fields.GetGetter("Salt"), ArraysDiffer(a.Salt, b.Salt));
				changed |= _Result.Set(fields.GetGetter("RoleRefs"), ArraysDiffer(a.RoleRefs, b.RoleRefs));
				changed |= _Result.Set(fields.GetGetter("RecoverPasswordToken"), a.RecoverPasswordToken != b.RecoverPasswordToken);
				changed |= _Result.Set(fields.GetGetter("RecoverPasswordTokenExpireDate"), a.RecoverPasswordTokenExpireDate != b.RecoverPasswordTokenExpireDate);
				return changed;
			}

			private bool CompareUser(IReadOnlyList<User> a, IReadOnlyList<User> b)
			{
				bool changed;
				if (ReferenceEquals(a, b))
					changed = false;
				else if (a == null || b == null || a.Count != b.Count)
					changed = true;
				else
					changed = Enumerable.Range(0, a.Count).Any(i => CompareUser(a[i], b[i]));
				return _Result.Set(User.Metadata, changed);
			}

			private static bool ArraysDiffer<T>(T[] left, T[] right)
			{
				return left != right && (left == null || right == null || !left.SequenceEqual(right));
			}
		}
	}
}
