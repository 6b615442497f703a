using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.CodeDom.Compiler;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Common;
using Ragtime;
using Ragtime.Data;
using Ragtime.Client;
using Ragtime.Metadata;

namespace Ragtime.Security
{
	[GeneratedCode("Ragtime", "0")]
	[Metadata.Metadata("H4sIAAAAAAAACq1UzU7bQBB+lZVP7SEQRGhaKSEKJKBcAFHaS9XDYi/IlWNHu05bbvwIqS2VuCC1QmrVPkFDqEVIIHmF3SfpK/RbG0MSO9BDL/b+zDfzzcw3+6c3KJTe1x3ylnFhe27RmJnKGoS5pmfZ7nbRaPpbmadGab5QoT5ddKgQpGYVjXwuX86Xq7nMwpNsJZObLc9mytW5bCY7u5B7ll/Kz1UXZwyyQutMNKjJisY63fbtOpt6zswmt/2d6LJorDFet4UOvbr5hpn+BmfMQDTPnJcnMlC7MpBt2SeyL8/UJ2y6ah/rNpFn2FxgOZAttSevZV/t4apTmNbYQhyHVGxBNx0Gzj5vMoNMzxeWbOZYN/FX37mMr7Mtg2zsNLBfbtpWwqgm1j2HxSabnuekmLwQjN9rssaZYK5PfSQbGwqfo8wJ0xXPYiK20ZtXr0Obuybc2Rmj0KFcYucoSNGQp6jVb6IOULSebCXZUQ5yD6F39U92UOhA9tRnFL6Lk3M0aKLjmljyHOuh2ozJIJ3EV3mljkel0JooBPIITHuw12RB/Ep2cNnStOW1OlKHMWWo6XGCUIUJk9uNtF5FXL4jXgfxWnDakUHCQdnU2NsmRlvdxgj+8wbel10CnmCvDiLeyFGTw2EgL8OjNg4vEwEWaSq78eqbqSbTt0pKiiqiGhM9GaERjKmtZt07OBM4pnv+7y1Y5l6zcduBcHfXgFPAuhpG5LnahRQGaMERwQ96gCo66lh/E06rbvicDKu5FPv8AZ8X+slSH5AblJjM6eY1SoV/AXwQwj9OgKM1TeqkgoeqiWQCtZ8yiBucusIeLmg0jJGHXzpvZA0s/GDOBtH7qw7Doe/LqwelE9Y49vdNzyN86TfjErXGqA5VekxI/6bml9TRb/hI+mOUhtZ/AWMNMP/dBgAA", true)]
	[Metadata.MetadataLocation("Ragtime", "Ragtime.Security.PermissionObjectTree", "Ragtime.Security.PermissionObjectTree", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Security\\Permission\\PermissionObjectTree.metadata")]
	[MetadataItem(typeof(PermissionObjectTree), "747a7ae4-b60d-43a3-ae50-03b497f75ec1", "")]
	[Table("PermissionObjectTree", IsColumnAttributeRequired = true)]
	public class PermissionObjectTree
	{
		#region Methods

		[Ui]
		public static PermissionObjectTree GetValues(Guid ownerRef)
		{
			var result = new PermissionObjectTree()
			{
				OwnerRef = ownerRef
			};

			var user = User.TryGet(ownerRef);
			if (user != null)
			{
				result.IsUser = true;
				result.Presentation = user.Presentation;
			}
			else
			{
				var role = Role.Get(ownerRef);
				result.IsRole = true;
				result.Presentation = role.Presentation;
			}

			result.Nodes = new NodeBuilder(ownerRef).Build();

			return result;
		}

		[Ui]
		public static Node[] SetValues(Guid ownerRef, Node[] values)
		{
			User.Guard.CheckPermission(new UpdateAction());

			var set = new PermissionSet(ownerRef);
			var items = new Dictionary<ValueKey, PermissionItem>();

			foreach (var item in set.Items)
				items[new ValueKey(ownerRef, item.Object.FullName, item.ActionId)] = item;

			foreach (var node in values)
			{
				foreach (var action in node.Actions)
				{
					var key = new ValueKey(ownerRef, node.PermissionObject, action.Id);

					if (action.Enabled != null || action.Disabled != null)
					{
						items[key] = new PermissionItem
						{
							OwnerRef = ownerRef,
							ActionId = action.Id,
							Object = new PermissionObject(node.PermissionObject),
							Value = action.Enabled.GetValueOrDefault()
						};
					}
					else
					{
						items.Remove(key);
					}
				}
			}

			set.Items = items.Values.ToList();
			set.Write();

			Notify(ownerRef);

			var keys = new HashSet<Tuple<Guid, string>>(values.Select(a => Tuple.Create(ownerRef, a.PermissionObject)));
			var builder = new NodeBuilder(ownerRef);
			var all = builder.Build();
			var changed = all.Where(a => keys.Contains(Tuple.Create(ownerRef, a.PermissionObject))).ToArray();
			return changed;
		}

		static void Notify(Guid ownerRef)
		{
			foreach (var user in ResolveUsers(ownerRef))
				Signal.Service.Enqueue("PermissionUpdate.For(" + user + ")");
		}

		static Guid[] ResolveUsers(Guid ownerRef)
		{
			if (User.Records().Any(_ => _.Ref == ownerRef))
			{
				return new Guid[]
				{
					ownerRef
				};
			}
			else
			{
				var role = Role.Get(ownerRef);
				return role.GetUserRefs();
			}
		}

		#endregion

		#region Helper Types

		struct ValueKey : IEquatable<ValueKey>
		{
			public readonly Guid OwnerRef;
			public readonly string ObjectName;
			public readonly Guid ActionId;

			public ValueKey(Guid ownerRef, string objectName, Guid actionId)
			{
				OwnerRef = ownerRef;
				ObjectName = objectName;
				ActionId = actionId;
			}

			public override int GetHashCode()
			{
				return OwnerRef.GetHashCode() ^ ObjectName.GetHashCode() ^ ActionId.GetHashCode();
			}

			public bool Equals(ValueKey that)
			{
				return this.OwnerRef == that.OwnerRef && this.ObjectName == that.ObjectName && this.ActionId == that.ActionId;
			}
		}

		class NodeBuilder
		{
			readonly Guid _OwnerRef;
			readonly Role[] _Roles;
			readonly Dictionary<ValueKey, bool> _Values;
			readonly Dictionary<Guid, string> _RefsByDataKey = new Dictionary<Guid, string>();
			readonly Dictionary<Guid, string> _RefsByVisualKey = new Dictionary<Guid, string>();
			readonly HashSet<string> _NodePresence = new HashSet<string>();
			readonly List<Node> _Result = new List<Node>();

			public NodeBuilder(Guid ownerRef)
			{
				_OwnerRef = ownerRef;

				_Roles = User.TryGet(ownerRef)?.GetRoles(false).OrderBy(a => a.Name).ToArray() ?? new Role[0];

				var ownerRefs = _Roles.Select(a => a.Ref).Append(_OwnerRef).ToArray();

				_Values = Permission.Records().Where(_ => ownerRefs.Contains(_.OwnerRef)).ToDictionary(a => new ValueKey(a.OwnerRef, a.PermissionObject, a.ActionId), a => a.Permitted);
			}

			public Node[] Build()
			{
				var paths = new Dictionary<string, string[]>();

				var objects = Guards.All.SelectMany(_ => _.GetObjects());
				foreach (var @object in objects)
				{
					if (@object.Folders == null)
						continue;

					var dataPresentation = @object.FullName;
					var visualPresentation = Utils.OneOf(@object.Caption, @object.FullName);

					var dataKey = Utils.MurmurGuid(new ByteArrayBuilder().Append(dataPresentation).Append(@object.Folders).Build());
					var visualKey = GetVisualKey(@object.Folders.Append(visualPresentation));

					var node = new Node()
					{
						Ref = GetRefByDataKey(dataKey),
						PermissionObject = dataPresentation,
						Description = @object.Description,
						Actions = CreateActions(@object),
						Caption = visualPresentation,

						Icon = "fas fa-tag",
					};

					if (_NodePresence.Add(node.Ref))
					{
						_Result.Add(node);
						paths.Add(node.Ref, @object.Folders);
						AddVisualKey(visualKey, node.Ref);
					}
				}

				foreach (var item in _Result.ToArray())
				{
					item.ParentRef = CreateFolder(paths[item.Ref], item);
				}

				return _Result.ToArray();
			}

			string CreateFolder(string[] folders, Node node)
			{
				var parentRef = "0";

				var queue = new Queue<string>(folders ?? new string[0]);
				var list = new List<string>();
				while (queue.Count > 0)
				{
					var caption = queue.Dequeue();
					list.Add(caption);

					var nodeRef = GetRefByVisualKey(GetVisualKey(list));

					if (_NodePresence.Add(nodeRef))
					{
						_Result.Add(new Node()
						{
							Ref = nodeRef,
							ParentRef = parentRef,
							IsFolder = true,
							Caption = caption,

							Icon = "fas fa-folder"
						});
					}

					parentRef = nodeRef;

				}

				return parentRef;
			}

			string GetRefByDataKey(Guid key)
			{
				if (!_RefsByDataKey.TryGetValue(key, out var id))
				{
					id = (_RefsByDataKey.Count + 1).ToString();
					_RefsByDataKey[key] = id;
				}

				return id.ToString();
			}

			void AddVisualKey(Guid key, string nodeRef)
			{
				if (!_RefsByVisualKey.ContainsKey(key))
					_RefsByVisualKey.Add(key, nodeRef);
			}

			string GetRefByVisualKey(Guid key)
			{
				if (!_RefsByVisualKey.TryGetValue(key, out var id))
				{
					id = GetRefByDataKey(key);
					_RefsByVisualKey.Add(key, id);
				}

				return id;
			}

			Guid GetVisualKey(IEnumerable<string> values)
			{
				var builder = new ByteArrayBuilder();
				foreach (var value in values)
					builder.Append(value.ToLower().Trim());
				return Utils.MurmurGuid(builder.Build());

			}

			Action[] CreateActions(PermissionObject2 @object)
			{
				@object.Actions = @object.Actions ?? new IAction[0];
				return @object.Actions.Select(action =>
				{
					var value = GetValue(_OwnerRef, @object, action);
					var groups = CreateGroups(@object, action);
					return new Action
					{
						Id = action.Id,
						Caption = action.Caption,
						Description = action.Description,
						Enabled = value == true ? true : (bool?)null,
						Disabled = value == false ? true : (bool?)null,
						Actual = GetActual(groups, value),
						Groups = groups,
						IsTransition = action is TransitionAction
					};
				}).ToArray();
			}

			bool? GetActual(Group[] groups, bool? value)
			{
				// Если с указанной ролью связан конкретный признак - значит, он главный 
				if (value != null)
					return value.Value;
				// Если есть отрецательное значение на любой из ролей - значит, это отрицание актуально для пользователя.
				else if (groups.Any(g => g.Value == false))
					return false;
				// Если есть положительное значение на любой из ролей – значит, положительное значение актуально для пользователя. 
				else if (groups.Any(g => g.Value == true))
					return true;
				// Если везде null – null актуально для пользователя.
				else
					return null;
			}

			bool? GetValue(Guid ownerRef, PermissionObject @object, IAction action)
			{
				var key = new ValueKey(ownerRef, @object.FullName, action.Id);

				if (!_Values.TryGetValue(key, out var result))
					return null;

				return result;
			}

			Group[] CreateGroups(PermissionObject @object, IAction action)
			{
				return _Roles.Select(a => new Group
				{
					Caption = a.Name,
					Value = GetValue(a.Ref, @object, action),
				}).ToArray();
			}
		}

		[Table("Node", IsColumnAttributeRequired = true)]
		[Metadata.MetadataItem(typeof(PermissionObjectTree), "4e9ea806-9dbf-6812-d41b-9aee535b9021", "Children[Node]")]
		[GeneratedCode("Ragtime", "0")]
		[Metadata.Metadata(typeof(PermissionObjectTree), "Children[Node]", false)]
		[Metadata.MetadataLocation("Ragtime", "Ragtime.Security.PermissionObjectTree", "Ragtime.Security.PermissionObjectTree", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Security\\Permission\\PermissionObjectTree.metadata")]
		public class Node
		{
			#region Metadata

			public static Metadata.DataClass Metadata { get => PermissionObjectTree.Metadata.Children.Get("Node"); } 
			public Metadata.DataClass GetMetadata() => Metadata;
			#endregion

			#region Properties

			private String ΞRef;
			[Column("Ref", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Ref", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String Ref
			{
				get
				{
					return this.ΞRef;
				}
				set
				{
					this.ΞRef = value;
				}
			}
			public static Metadata.Field RefMetadata { get => Metadata.Fields.Get("Ref"); }

			private String ΞParentRef;
			[Column("ParentRef", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="ParentRef", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String ParentRef
			{
				get
				{
					return this.ΞParentRef;
				}
				set
				{
					this.ΞParentRef = value;
				}
			}
			public static Metadata.Field ParentRefMetadata { get => Metadata.Fields.Get("ParentRef"); }

			private Boolean ΞIsFolder;
			[Column("IsFolder", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="IsFolder", DataType = LinqToDB.DataType.Boolean)]
			public Boolean IsFolder
			{
				get
				{
					return this.ΞIsFolder;
				}
				set
				{
					this.ΞIsFolder = value;
				}
			}
			public static Metadata.Field IsFolderMetadata { get => Metadata.Fields.Get("IsFolder"); }

			private String ΞPermissionObject;
			[Column("PermissionObject", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="PermissionObject", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String PermissionObject
			{
				get
				{
					return this.ΞPermissionObject;
				}
				set
				{
					this.ΞPermissionObject = value;
				}
			}
			public static Metadata.Field PermissionObjectMetadata { get => Metadata.Fields.Get("PermissionObject"); }

			private String ΞDescription;
			[Column("Description", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Description", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String Description
			{
				get
				{
					return this.ΞDescription;
				}
				set
				{
					this.ΞDescription = value;
				}
			}
			public static Metadata.Field DescriptionMetadata { get => Metadata.Fields.Get("Description"); }

			private PermissionObjectTree.Action[] ΞActions;
			[Column("Actions", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Actions", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
			public PermissionObjectTree.Action[] Actions
			{
				get
				{
					return this.ΞActions;
				}
				set
				{
					this.ΞActions = value;
				}
			}
			public static Metadata.Field ActionsMetadata { get => Metadata.Fields.Get("Actions"); }

			private String ΞCaption;
			[Column("Caption", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Caption", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String Caption
			{
				get
				{
					return this.ΞCaption;
				}
				set
				{
					this.ΞCaption = value;
				}
			}
			public static Metadata.Field CaptionMetadata { get => Metadata.Fields.Get("Caption"); }

			private String ΞIcon;
			[Column("Icon", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Icon", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String Icon
			{
				get
				{
					return this.ΞIcon;
				}
				set
				{
					this.ΞIcon = value;
				}
			}
			public static Metadata.Field IconMetadata { get => Metadata.Fields.Get("Icon"); }

			#endregion

			#region RuleSet

			[GeneratedCode("Ragtime", "0")]
			public class RuleSet : Ragtime.ViewModel.IRuleSet
			{
				public ViewModel.FieldState Ref = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState ParentRef = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState IsFolder = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,

				};

				public ViewModel.FieldState PermissionObject = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Description = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Actions = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Caption = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Icon = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public void ForEach(Action<ViewModel.FieldState> action)
				{
					if (action == null)
						return;

					action(Ref);
					action(ParentRef);
					action(IsFolder);
					action(PermissionObject);
					action(Description);
					action(Actions);
					action(Caption);
					action(Icon);
				}

				public void ReadOnly() => ForEach(a => a.ReadOnly = true);

				public void TurnRecommendedIntoRequired() => ForEach(a =>
				{
					if (a.Recommended == true)
						a.Required = true;
				});
			}
			#endregion

		}

		[Table("Action", IsColumnAttributeRequired = true)]
		[Metadata.MetadataItem(typeof(PermissionObjectTree), "959bff18-75c6-6f22-1b93-a8dc110a733b", "Children[Action]")]
		[GeneratedCode("Ragtime", "0")]
		[Metadata.Metadata(typeof(PermissionObjectTree), "Children[Action]", false)]
		[Metadata.MetadataLocation("Ragtime", "Ragtime.Security.PermissionObjectTree", "Ragtime.Security.PermissionObjectTree", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Security\\Permission\\PermissionObjectTree.metadata")]
		public class Action
		{
			#region Metadata

			public static Metadata.DataClass Metadata { get => PermissionObjectTree.Metadata.Children.Get("Action"); } 
			public Metadata.DataClass GetMetadata() => Metadata;
			#endregion

			#region Properties

			private Guid ΞId;
			[Column("Id", CanBeNull = false, DataType = LinqToDB.DataType.Guid)][ColumnDeclaration(Name="Id", DataType = LinqToDB.DataType.Guid)]
			public Guid Id
			{
				get
				{
					return this.ΞId;
				}
				set
				{
					this.ΞId = value;
				}
			}
			public static Metadata.Field IdMetadata { get => Metadata.Fields.Get("Id"); }

			private String ΞCaption;
			[Column("Caption", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Caption", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String Caption
			{
				get
				{
					return this.ΞCaption;
				}
				set
				{
					this.ΞCaption = value;
				}
			}
			public static Metadata.Field CaptionMetadata { get => Metadata.Fields.Get("Caption"); }

			private String ΞDescription;
			[Column("Description", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Description", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String Description
			{
				get
				{
					return this.ΞDescription;
				}
				set
				{
					this.ΞDescription = value;
				}
			}
			public static Metadata.Field DescriptionMetadata { get => Metadata.Fields.Get("Description"); }

			private PermissionObjectTree.Group[] ΞGroups;
			[Column("Groups", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Groups", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
			public PermissionObjectTree.Group[] Groups
			{
				get
				{
					return this.ΞGroups;
				}
				set
				{
					this.ΞGroups = value;
				}
			}
			public static Metadata.Field GroupsMetadata { get => Metadata.Fields.Get("Groups"); }

			private Nullable<Boolean> ΞEnabled;
			[Column("Enabled", CanBeNull = true, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="Enabled", DataType = LinqToDB.DataType.Boolean, Null = true)]
			public Nullable<Boolean> Enabled
			{
				get
				{
					return this.ΞEnabled;
				}
				set
				{
					this.ΞEnabled = value;
				}
			}
			public static Metadata.Field EnabledMetadata { get => Metadata.Fields.Get("Enabled"); }

			private Nullable<Boolean> ΞDisabled;
			[Column("Disabled", CanBeNull = true, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="Disabled", DataType = LinqToDB.DataType.Boolean, Null = true)]
			public Nullable<Boolean> Disabled
			{
				get
				{
					return this.ΞDisabled;
				}
				set
				{
					this.ΞDisabled = value;
				}
			}
			public static Metadata.Field DisabledMetadata { get => Metadata.Fields.Get("Disabled"); }

			private Nullable<Boolean> ΞActual;
			[Column("Actual", CanBeNull = true, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="Actual", DataType = LinqToDB.DataType.Boolean, Null = true)]
			public Nullable<Boolean> Actual
			{
				get
				{
					return this.ΞActual;
				}
				set
				{
					this.ΞActual = value;
				}
			}
			public static Metadata.Field ActualMetadata { get => Metadata.Fields.Get("Actual"); }

			private Boolean ΞIsTransition;
			[Column("IsTransition", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="IsTransition", DataType = LinqToDB.DataType.Boolean)]
			public Boolean IsTransition
			{
				get
				{
					return this.ΞIsTransition;
				}
				set
				{
					this.ΞIsTransition = value;
				}
			}
			public static Metadata.Field IsTransitionMetadata { get => Metadata.Fields.Get("IsTransition"); }

			#endregion

			#region RuleSet

			[GeneratedCode("Ragtime", "0")]
			public class RuleSet : Ragtime.ViewModel.IRuleSet
			{
				public ViewModel.FieldState Id = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Caption = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Description = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Groups = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Enabled = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Disabled = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Actual = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState IsTransition = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public void ForEach(Action<ViewModel.FieldState> action)
				{
					if (action == null)
						return;

					action(Id);
					action(Caption);
					action(Description);
					action(Groups);
					action(Enabled);
					action(Disabled);
					action(Actual);
					action(IsTransition);
				}

				public void ReadOnly() => ForEach(a => a.ReadOnly = true);

				public void TurnRecommendedIntoRequired() => ForEach(a =>
				{
					if (a.Recommended == true)
						a.Required = true;
				});
			}
			#endregion

		}

		[Table("Group", IsColumnAttributeRequired = true)]
		[Metadata.MetadataItem(typeof(PermissionObjectTree), "d2a306ba-e6a3-b5b4-bc3e-d22be4f36244", "Children[Group]")]
		[GeneratedCode("Ragtime", "0")]
		[Metadata.Metadata(typeof(PermissionObjectTree), "Children[Group]", false)]
		[Metadata.MetadataLocation("Ragtime", "Ragtime.Security.PermissionObjectTree", "Ragtime.Security.PermissionObjectTree", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Security\\Permission\\PermissionObjectTree.metadata")]
		public class Group
		{
			#region Metadata

			public static Metadata.DataClass Metadata { get => PermissionObjectTree.Metadata.Children.Get("Group"); } 
			public Metadata.DataClass GetMetadata() => Metadata;
			#endregion

			#region Properties

			private String ΞCaption;
			[Column("Caption", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Caption", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
			public String Caption
			{
				get
				{
					return this.ΞCaption;
				}
				set
				{
					this.ΞCaption = value;
				}
			}
			public static Metadata.Field CaptionMetadata { get => Metadata.Fields.Get("Caption"); }

			private Nullable<Boolean> ΞValue;
			[Column("Value", CanBeNull = true, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="Value", DataType = LinqToDB.DataType.Boolean, Null = true)]
			public Nullable<Boolean> Value
			{
				get
				{
					return this.ΞValue;
				}
				set
				{
					this.ΞValue = value;
				}
			}
			public static Metadata.Field ValueMetadata { get => Metadata.Fields.Get("Value"); }

			#endregion

			#region RuleSet

			[GeneratedCode("Ragtime", "0")]
			public class RuleSet : Ragtime.ViewModel.IRuleSet
			{
				public ViewModel.FieldState Caption = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public ViewModel.FieldState Value = new ViewModel.FieldState()
				{
					ReadOnly = false,
					Hidden = false,
					Required = false,
					Recommended = false,
					Disabled = false,
				};

				public void ForEach(Action<ViewModel.FieldState> action)
				{
					if (action == null)
						return;

					action(Caption);
					action(Value);
				}

				public void ReadOnly() => ForEach(a => a.ReadOnly = true);

				public void TurnRecommendedIntoRequired() => ForEach(a =>
				{
					if (a.Recommended == true)
						a.Required = true;
				});
			}
			#endregion

		}
		#endregion

		#region Metadata

		public static Metadata.DataClass Metadata { get => Cataloque.GetItem<Metadata.DataClass>(typeof(PermissionObjectTree), true); }
		public Metadata.DataClass GetMetadata() => Metadata;
		#endregion

		#region Properties

		private Guid ΞOwnerRef;
		[Column("OwnerRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)][ColumnDeclaration(Name="OwnerRef", DataType = LinqToDB.DataType.Guid)]
		public Guid OwnerRef
		{
			get
			{
				return this.ΞOwnerRef;
			}
			set
			{
				this.ΞOwnerRef = value;
			}
		}
		public static Metadata.Field OwnerRefMetadata { get => Metadata.Fields.Get("OwnerRef"); }

		private Boolean ΞIsRole;
		[Column("IsRole", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="IsRole", DataType = LinqToDB.DataType.Boolean)]
		public Boolean IsRole
		{
			get
			{
				return this.ΞIsRole;
			}
			set
			{
				this.ΞIsRole = value;
			}
		}
		public static Metadata.Field IsRoleMetadata { get => Metadata.Fields.Get("IsRole"); }

		private Boolean ΞIsUser;
		[Column("IsUser", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)][ColumnDeclaration(Name="IsUser", DataType = LinqToDB.DataType.Boolean)]
		public Boolean IsUser
		{
			get
			{
				return this.ΞIsUser;
			}
			set
			{
				this.ΞIsUser = value;
			}
		}
		public static Metadata.Field IsUserMetadata { get => Metadata.Fields.Get("IsUser"); }

		private String ΞPresentation;
		[Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
		public String Presentation
		{
			get
			{
				return this.ΞPresentation;
			}
			set
			{
				this.ΞPresentation = value;
			}
		}
		public static Metadata.Field PresentationMetadata { get => Metadata.Fields.Get("Presentation"); }

		private PermissionObjectTree.Node[] ΞNodes;
		[Column("Nodes", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)][ColumnDeclaration(Name="Nodes", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
		public PermissionObjectTree.Node[] Nodes
		{
			get
			{
				return this.ΞNodes;
			}
			set
			{
				this.ΞNodes = value;
			}
		}
		public static Metadata.Field NodesMetadata { get => Metadata.Fields.Get("Nodes"); }

		#endregion

		#region RuleSet

		[GeneratedCode("Ragtime", "0")]
		public class RuleSet : Ragtime.ViewModel.IRuleSet
		{
			public ViewModel.FieldState OwnerRef = new ViewModel.FieldState()
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public ViewModel.FieldState IsRole = new ViewModel.FieldState()
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public ViewModel.FieldState IsUser = new ViewModel.FieldState()
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public ViewModel.FieldState Presentation = new ViewModel.FieldState()
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public ViewModel.FieldState Nodes = new ViewModel.FieldState()
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public ViewModel.TableFieldState<PermissionObjectTree.Node.RuleSet> Node = new ViewModel.TableFieldState<PermissionObjectTree.Node.RuleSet>(new PermissionObjectTree.Node.RuleSet())
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public ViewModel.TableFieldState<PermissionObjectTree.Action.RuleSet> Action = new ViewModel.TableFieldState<PermissionObjectTree.Action.RuleSet>(new PermissionObjectTree.Action.RuleSet())
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public ViewModel.TableFieldState<PermissionObjectTree.Group.RuleSet> Group = new ViewModel.TableFieldState<PermissionObjectTree.Group.RuleSet>(new PermissionObjectTree.Group.RuleSet())
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public void ForEach(Action<ViewModel.FieldState> action)
			{
				if (action == null)
					return;

				action(OwnerRef);
				action(IsRole);
				action(IsUser);
				action(Presentation);
				action(Nodes);
				action(Node);
				Node.Columns.ForEach(action);
				action(Action);
				Action.Columns.ForEach(action);
				action(Group);
				Group.Columns.ForEach(action);
			}

			public void ReadOnly() => ForEach(a => a.ReadOnly = true);

			public void TurnRecommendedIntoRequired() => ForEach(a =>
			{
				if (a.Recommended == true)
					a.Required = true;
			});
		}
		#endregion

	}
}
